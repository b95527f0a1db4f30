/*
 * A request descriptor holding mid and aid, a priority and extra parameters, and producing a
 * signature over a base JSON merged with its data.
 */
using UnityEngine;
using System;
using System.Collections;
using MiniJSON2;
public class Task
{
    public int MID;
    public int AID;
    public int priority;

    public Hashtable dataHash;
    public string sign;

    public string firstStringPara;
    public JSON taskJs;
    public int[] firstIntArr;
    public Action<string> firstActionPara;

    public Task(){}
    public Task(int _MID, int _AID)
    {
        MID = _MID;
        AID = _AID;
    }
    public Task(int _MID, int _AID, Hashtable _dataHash, string _sign)
    {
        MID = _MID;
        AID = _AID;
        dataHash = _dataHash;
        sign = _sign;
    }
    /// <summary>
    /// MID 0 starts from the account JSON, otherwise the game JSON; dataHash entries overwrite
    /// matching keys, so dataHash must be set.
    /// </summary>
    public string GetTaskSign()
    {
        JSON json = MID == 0 ? NetworkRoutine.GetAccountJson() : NetworkRoutine.GetGameJson();
        foreach (DictionaryEntry de in dataHash)
        {
            json[de.Key.ToString()] = de.Value;
        }
        return NetworkRoutine.GetSignature2(json, sign);
    }
}
