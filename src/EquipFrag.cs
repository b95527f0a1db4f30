/*
 * Holds an id fixed at construction and a count that starts at zero and changes only through
 * SetNum, which replaces it, or AddNum, which adds to it.
 */
using UnityEngine;

public class EquipFrag
{
    private int _id;
    private int _num;

    public EquipFrag(int _id) {
        this._id = _id;
    }

    public int id {
        get {
            return _id;
        }
    }

    public int num {
        get {
            return _num;
        }
    }

    public void SetNum(int _num) {
        this._num = _num;
    }

    public void AddNum(int _num) {
        this._num += _num;
    }

}
