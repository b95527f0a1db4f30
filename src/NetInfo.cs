/*
 * Connection settings and identity strings for the network code; deviceUniqueIdentifier drives the
 * user id chosen in DebugText.
 */
using UnityEngine;

public class NetInfo
{
    public string Server_address;
    public int Server_port;
    public string App_name;
    public string User_id;
    public string Client_version;
    public string Mac_addr;
    public string Device_id;
    public string Device_uuid;
    public string LoginCode;
    public string deviceUniqueIdentifier;
}
