using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Compton.Tests
{
    /// <summary>
    /// A real Game1 as Program runs it, stepped one frame at a time, with its keys and mouse
    /// driven the way MonoGame reads them under Xvfb.
    /// </summary>
    sealed class Sim : IDisposable
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);
        public readonly Game1 Game = new Game1();

        public Sim()
        {
            Press();
            Frame();
        }

        public T Get<T>(string name) => (T)Field(name).GetValue(Game);
        public void Set(string name, object value) => Field(name).SetValue(Game, value);
        static FieldInfo Field(string name) => typeof(Game1).GetField(name, Hidden);
        object Platform => typeof(Game).GetField("Platform", Hidden).GetValue(Game);

        /// <summary>True once the game has asked its window to close.</summary>
        public bool Exiting => (int)Platform.GetType().GetField("_isExiting", Hidden).GetValue(Platform) > 0;

        public atomo[] A => Get<atomo[]>("A");
        public foton[] F => Get<foton[]>("F");

        public void Press(params Keys[] keys) => setKeys.Invoke(null, new object[] { new List<Keys>(keys) });

        /// <summary>Holds the keys for one frame, then releases them for one.</summary>
        public void Tap(params Keys[] keys)
        {
            Press(keys);
            Frame();
            Press();
            Frame();
        }

        public void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Game.ResetElapsedTime();  // one fixed 1/60 s update per frame
                Game.RunOneFrame();
            }
        }

        public void Aim(Vector2 at)
        {
            Mouse.SetPosition((int)Math.Round(at.X), (int)Math.Round(at.Y));
            Frame();
        }

        /// <summary>Stops the clock (vel = 0) and spreads each atom's electrons evenly around it,
        /// so that none touches another.</summary>
        public void Still()
        {
            Set("vel", 0f);
            foreach (var a in A)
                if (a != null)
                    for (int k = 0; k < a.Z; k++)
                        a.E[k].teta = (k + .5f) * MathHelper.TwoPi / a.Z;
            Frame();
        }

        /// <summary>Frees electron 5 of the central atom with a photon, the clock stopped.</summary>
        public eletron Ionise()
        {
            Still();
            var free = A[0].E[5];
            Aim(free.xy);
            Click();
            return free;
        }

        public void Click()
        {
            Xdotool("mousedown 1");
            // SDL reports a button only once its event loop has seen the pointer in the window.
            for (int i = 0; i < 100 && Mouse.GetState().LeftButton == ButtonState.Released; i++)
            {
                Platform.GetType().GetMethod("SdlRunLoop", Hidden).Invoke(Platform, null);
                Thread.Sleep(10);
            }
            Frame();
            Xdotool("mouseup 1");
            Frame();
        }

        static void Xdotool(string args) => Process.Start("xdotool", args).WaitForExit();

        public void Dispose()
        {
            Press();
            Game.Dispose();
        }
    }
}
