/*
 * Item whose Awake and Start hooks are overridden as empty.
 */
using UnityEngine;

public class Nameplate : Item
{
    public override void Item_Awake() {

    }

    public override void Item_Start() {

    }
}
