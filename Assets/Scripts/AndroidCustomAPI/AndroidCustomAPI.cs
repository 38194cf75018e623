/*
 * Receives string callbacks addressed to this GameObject by name. Awake renames the object to its
 * type name and keeps it alive across scene loads, and OnRewardCall logs which of four known tags
 * arrived.
 */
using UnityEngine;
using System;


public class AndroidCustomAPI : MonoBehaviour
{
    // 获取Android回调接口实例
    public static AndroidCustomAPI instance;
    void Awake()
    {
        this.gameObject.name = this.GetType().ToString();
        DontDestroyOnLoad(this);
    }
    /// <summary>
    /// Tags are matched exactly and case-sensitively; an unknown tag only gets the first log line,
    /// and a null tag throws at the first Equals.
    /// </summary>
    public void OnRewardCall(string adtype)
    {
        Debug.Log("pay_ AndroidCustomAPI.OnRewardCallback(), adtype is " + adtype);
        if (adtype.Equals("reward"))
        {
            Debug.Log("Init success start");
        }
        if (adtype.Equals("Pay_success"))
        {
            Debug.Log("Pay_success start");
        }
        if (adtype.Equals("raffle"))
        {
            Debug.Log("raffle start");
        }
        if (adtype.Equals("skin"))
        {
            Debug.Log("skin start");
        }
    }

    public void OnTestCall(string str)
    {
    }
}
