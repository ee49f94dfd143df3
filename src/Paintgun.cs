/*
 * Item that adds only a readable and writable IsGet flag.
 */
using UnityEngine;

public class Paintgun : Item
{
    private bool isGet;
    public bool IsGet { get => isGet; set => isGet = value; }
}
