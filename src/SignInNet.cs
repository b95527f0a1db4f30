/*
 * Sends the sign-in request through NetworkRoutine and, in the callback, copies the reward counts
 * from the JSON reply into Data. Touch for the sign-in plane stays off from the request until the
 * reply is handled.
 */
using UnityEngine;
using MiniJSON2;

public class SignInNet {

    public static void SignIn() {
        PlaneManager.SetTouch("SignIn",false);
        Task task = new Task(2, 20, null, "v1/game_info/sign_in&");
        NetworkRoutine.AddOneTask(task);
    }

    public static void SignIn_CallBack(string ret) {
		Debug.Log("SignIn_CallBack:" + ret);
        JSON valueArr = StaticFunctions.GetJsonInfo(ret);
        ResultInfo result = (ResultInfo)valueArr.ToInt("Result");
        // The signed flag, the reward close-out and re-enabling touch run whatever the result,
        // including error results.
        if (!BoxPlane.HasErrorPlane(result)) {
            switch (result) {
                case ResultInfo.SUCCESS:
                    Data.Sign_num = valueArr.ToInt("Sign_num");
                    // Gem, gold and prop totals are updated only when the reply carries those
                    // fields.
                    if (valueArr.fields.ContainsKey("Crystal")) {
                        Data.gem = valueArr.ToInt("Crystal");
                    }
                    if (valueArr.fields.ContainsKey("Gold")) {
                        Data.gold = valueArr.ToInt("Gold");
                    }
                    if (valueArr.fields.ContainsKey("Props")) {
						MechNet.SetObjArrWithNum(valueArr.ToArray<int>("Props"));
                    }
                    break;
            }
        }
        Data.IsSigned = true;
		SignInPlane.GetRewardSuccess();
		PlaneManager.SetTouch("SignIn",true);
    }
}
