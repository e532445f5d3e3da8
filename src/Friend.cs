/*
 * Keeps friend and pending-request records for players in a static table keyed by user id, with
 * running totals of accepted friends and open requests. Add inserts or replaces a record and
 * shifts the totals, Accept turns a request into a friend, and Deny drops a record. The totals
 * change only through these three methods.
 */
using System.Collections;
using UnityEngine;

public class Friend
{
    public static int requestCount = 0;
    public static int friendCount = 0;

    public string fId;
    public string userId;
    public string name;
    public int level;
    public int battle;
    public int win;
    public int lose;
    public int star;
    public bool accepted;
    public string facebookId;
    public string facebookIcon;
    public int[] suits;
    public int currentSuit;

    public float[] rank;

    public Friend()
    {

    }

    public Friend(
        string _fid,
        string _userId,
        string _name,
        int _level,
        int _battle,
        int _win,
        int _lose,
        bool _accepted,
		int[] _suits,
		int _currentSuit)
    {
        this.fId = _fid;
        this.userId = _userId;
        this.name = _name;
        this.level = _level;
        this.battle = _battle;
        this.win = _win;
        this.lose = _lose;
        this.accepted = _accepted;

        this.suits = _suits;
        this.currentSuit = _currentSuit;

        // The parameterless constructor skips this, so its rank array stays null.
        rank = new float[Rank.typeCount];
    }


    /// <summary>
    /// Keyed by userId, not fId, so there is one entry per player, and Add with an existing userId
    /// replaces the stored Friend and its count.
    /// </summary>
    public static Hashtable hash = new Hashtable();
    public static void Add(
        string _fid,
        string _userId,
        string _name,
        int _level,
        int _battle,
        int _win,
        int _lose,
        bool _accepted,
        int[] _suits,
        int _currentSuit)
    {
        Friend f = new Friend(_fid, _userId, _name, _level, _battle, _win, _lose, _accepted, _suits, _currentSuit);
        Friend old = Get(_userId);
        if (old != null)
        {
            // Undoing the replaced entry's tally first means a re-add nets out; for example, a
            // request re-added as accepted takes requestCount from 1 to 0 and friendCount from 0
            // to 1.
            if (old.accepted) friendCount--; else requestCount--;
        }
        hash[_userId] = f;

        if (_accepted)
        {
            friendCount++;
        }
        else
        {
            requestCount++;
        }
        Debug.Log("friend count:" + friendCount);
    }

    public static Friend Get(string _uid)
    {
        // A Hashtable returns null for a missing key, so an unknown id yields null.
        return (Friend)hash[_uid];
    }

    public static void Accept(string _uid)
    {
        var f = Get(_uid);
        if (f != null)
        {
            // Moves one from the request total to the friend total; an unknown id changes nothing.
            f.accepted = true;
            friendCount++;
            requestCount--;
        }
    }

    public static void Deny(string _uid)
    {
        hash.Remove(_uid);
        requestCount--;
    }

}
