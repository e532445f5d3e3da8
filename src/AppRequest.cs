/// <summary>
/// A Facebook app request kept for the inbox; type "2" asks for a life, "3" sends one.
/// </summary>
public class AppRequest {
	public string senderId;
	public string requestId;
	public string type;
	public string name;
	public string pic;

	public AppRequest(string _senderId, string _requestId, string _type, string _name, string _pic) {
		senderId = _senderId;
		requestId = _requestId;
		type = _type;
		name = _name;
		pic = _pic;
	}
}
