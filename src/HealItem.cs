/*
 * Item that only carries a healing amount set in the inspector.
 */
using UnityEngine;

public class HealItem : Item
{
    [SerializeField] private float healValue;
    public float HealValue { get => healValue; set => healValue = value; }
}
