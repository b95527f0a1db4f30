/*
 * Reads AlarmNotice as a flat string array of title, text and time triples and schedules each
 * triple. On Android it saves title and text under counter-suffixed keys and then sets the
 * notification; on iPhone it passes the joined text to NotificationMessage.
 */
using UnityEngine;
using MiniJSON2;

public class NotificationText : MonoBehaviour
{

    static int noticeNum = 0;
    // 解析JSON数据
    public static void ResolveNoticeInfo(JSON js)
    {
		// Resetting the counter together with the saved preferences makes the keys restart at
		// NoticeTitle0 and NoticeText0.
		noticeNum = 0;
		MomoMsgManager.ClearPreferencesData();
		
        string[] msgString = js.ToArray<string>("AlarmNotice");
		if (msgString.Length > 0) {
            string[] keys = new string[] {"NoticeTitle","NoticeText"};

			for (int i = 0; i < msgString.Length; i++)
	        {
				//每三项一组，第三项为该通知的时间
				if (i % 3 == 2) {
					int time = int.Parse(msgString[i]);
					switch (Application.platform) {
						case RuntimePlatform.IPhonePlayer:
							NotificationMessage(msgString[i - 2] + msgString[i - 1],time);
							break;
						
						case RuntimePlatform.Android:
							for (int j = 0; j < keys.Length; j++) {
								MomoMsgManager.SavePreferences(keys[j] + noticeNum, msgString[i - 2 + j]);
							}
							MomoMsgManager.SetNotification(time);
							noticeNum ++;
							break;
					}
				}
	        }
		}
    }

    static void NotificationMessage(string msg, int time)
    {
    }
}
