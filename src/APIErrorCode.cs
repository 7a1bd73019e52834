// The status that the server's answers carry when a request was refused (BaseMessage.status; 1 is success).
public enum APIErrorCode
{
	STATUS_ERR = 0
}
