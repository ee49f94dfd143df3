using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test gets a fresh world through the host; it fails when the engine recorded an exception.</summary>
    public abstract class World : IDisposable
    {
        protected Host host = Host.Start(1);

        protected void Do(params string[] commands)
        {
            foreach (var c in commands) Assert.Null(host.Do(c));
        }

        /// <summary>From the title into the first floor, played until the black panel has faded.</summary>
        protected PlayManager EnterGame(bool tutorial)
        {
            if (!tutorial) Singleton<GameManager>.Instance.Tutorial = false;
            Do("press start", "wait 5", "press skip", "wait 13");
            return host.Play;
        }

        protected GameObject PlayerObject => Field<GameObject>(host.Play, "spawnPlayer");
        protected Player PlayerScript => PlayerObject.GetComponent<Player>();
        protected Vector3 PlayerAt => PlayerObject.transform.position;

        /// <summary>The drawn tile of a cell on the current floor.</summary>
        protected static string Tile(int x, int y) { return UnityEngine.Object.FindObjectOfType<Tilemap>().GetTile(new Vector3Int(x, y))?.name; }

        /// <summary>What lies under a cell (a count, BOMB or WALL).</summary>
        protected string Under(int x, int y)
        {
            int i = Field<List<Vector3Int>>(host.Play, "tileLocation").IndexOf(new Vector3Int(x, y));
            return Field<IList>(host.Play, "inTile")[i].ToString();
        }

        /// <summary>Walks by keys, across then along, over open floor.</summary>
        protected void WalkTo(int x, int y)
        {
            for (int i = 0; i < 40 && PlayerAt != new Vector3(x, y); i++)
                Do(PlayerAt.x < x ? "key d" : PlayerAt.x > x ? "key a" : PlayerAt.y < y ? "key w" : "key s", "wait 0.5");
            Assert.Equal(new Vector3(x, y), PlayerAt);
        }

        protected Enemy Spawn(string name, int x, int y)
        {
            host.Play.Monster_Spawn(new Vector3Int(x, y), name);
            return Field<List<GameObject>>(host.Play, "spawnEnemy").Last().GetComponent<Enemy>();
        }

        /// <summary>Drops the items on (8,7) of a real floor and picks them up by stepping there and back to (9,7).</summary>
        protected void Take(params string[] items)
        {
            foreach (var item in items) host.Play.Item_Spawn(new Vector3Int(8, 7), item);
            WalkTo(8, 7);
            Do("wait 0.5");
            WalkTo(9, 7);
        }

        protected static T Field<T>(object target, string name) { return Scenes.Get<T>(target, name); }

        public void Dispose()
        {
            Assert.Empty(Engine.Errors.Select(e => e.ToString()));
        }
    }
}
