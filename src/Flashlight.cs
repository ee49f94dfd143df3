/*
 * Item subclass whose Item_* hooks are all overridden to do nothing.
 */
using UnityEngine;

public class Flashlight : Item
{
    public override void Item_Awake() {

    }

    public override void Item_Start() {

    }

    public override void Item_Update() {

    }

    public override void Item_FixedUpdate() {

    }
}
