/*
 * Item subtype holding inspector values flyDistance and attackPower behind properties; it
 * overrides the Item hooks as empty and offers Throw_ virtual hooks for subclasses to fill.
 */
using UnityEngine;

public class ThrowItem : Item
{
    [SerializeField] private int flyDistance;
    [SerializeField]private float attackPower;

    public override void Item_Awake() { }
    public override void Item_Start() { }
    public override void Item_Update() { }
    public override void Item_FixedUpdate() { }

    public virtual void Throw_Awake() { }
    public virtual void Throw_Start() { }
    public virtual void Throw_Update() { }
    public virtual void Throw_FixedUpdate() { }

    public int FlyDistance { get => flyDistance; set => flyDistance = value; }
    public float AttackPower { get => attackPower; set => attackPower = value; }
}
