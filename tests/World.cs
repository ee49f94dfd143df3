using System;
using System.Linq;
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
            Do("press start", "press skip", "wait 13");
            return host.Play;
        }

        protected static T Field<T>(object target, string name) { return Scenes.Get<T>(target, name); }

        public void Dispose()
        {
            Assert.Empty(Engine.Errors.Select(e => e.ToString()));
        }
    }
}
