/// <summary>
/// Holds a friend's uid, name and pic as strings, all empty by default or set together.
/// </summary>
public class FBFriend {
    public string uid;
    public string name;
    public string pic;

    public FBFriend() {
        uid = string.Empty;
        name = string.Empty;
        pic = string.Empty;
    }
	
    public FBFriend(string _uid, string _name, string _pic) {
        uid = _uid;
        name = _name;
        pic = _pic;
    }
}
