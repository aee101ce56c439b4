/// <summary>
/// Session settings whose fields match the attributes a BOSH connection manager returns: hold,
/// wait, polling, inactivity, pause and request limits, a secure flag, the session and auth ids and
/// an acknowledgement value; the enums that follow track connection, response and socket states.
/// </summary>
internal struct BoshSettings
{
	public int hold;
	public int wait;
	public int polling;
	public int inactivity;
	public int maxpause;
	public int requests;
	public bool secure;
	public string authid;
	public string sid;
	public int ack;
}

public enum CONNECTION_STATE
{
	NA,
	CONN_CLOSED,
	PUSH_STATE,
	PULL_STATE
}

public enum RESP_TYPE
{
	NONE_TYPE,
	SESSION_CREATE_RESP,
	STREAM_ADD_RESP,
	NODATA_RESP,
	DATA_RESP,
	TERMINATE_RESP,
	TERMINATE_ERR_RESP,
	RECOVERABLE_ERR_RESP,
	HTTP_ERR_RESP
}

public enum SOCKET_STATE
{
	NONE_STATE,
	SESSION_CREATE_INIT,
	STREAM_ADD_INIT,
	SESSION_CREATED,
	TERMINATE_INIT,
	TERMINATED
}
