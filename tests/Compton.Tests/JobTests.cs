/*
 * Runs a real Game1 through the Sim harness and checks one user-facing job per test, reading its
 * private fields by reflection and, at start, its rendered back buffer. Each test builds its own
 * Sim, drives keys, pointer position and clicks, steps fixed 1/60 s frames, then asserts on
 * counters, atoms, electrons and photons. Test parallelisation is disabled for the assembly, so
 * the shared keyboard and mouse state belongs to one test at a time.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Compton.Tests
{
    /// <summary>One test for each job of the program, driven by the keys and mouse it answers to.</summary>
    public class JobTests
    {
        /// <summary>
        /// Names of Game1's interaction counters; tests expect all five to read zero at start and
        /// again after Home.
        /// </summary>
        static readonly string[] counters = { "foton_tiros", "foton_elet", "elet_elet", "foton_captura", "foton_decaimento" };

        [Fact]
        public void StartShowsFiveCarbonAtomsThePanelAndThePhotonAtTheCursor()
        {
            using var s = new Sim();
            // The Sim constructor already ran one frame; Aim runs another so the photon can follow
            // the pointer.
            s.Aim(new Vector2(150, 300));

            var pp = s.Game.GraphicsDevice.PresentationParameters;
            Assert.Equal((800, 480), (pp.BackBufferWidth, pp.BackBufferHeight));
            Assert.Equal(6, s.Get<int>("z"));
            Assert.All(counters, c => Assert.Equal(0, s.Get<int>(c)));
            var atoms = s.A.Where(a => a != null).ToArray();
            Assert.Equal(5, atoms.Length);
            // Atom 0 is expected at the centre (480, 240), and the other four on a circle of
            // radius 100 around it.
            Assert.Equal(0, Vector2.Distance(new Vector2(480, 240), atoms[0].xy), 3);
            Assert.All(atoms.Skip(1), a => Assert.Equal(100, Vector2.Distance(a.xy, atoms[0].xy), 3));
            // Default element is carbon, so every atom must start neutral with six bound
            // electrons.
            Assert.All(atoms, a => Assert.Equal((0, 6), (a.carga, a.E.Count(e => e != null && e.ligado))));
            var e0 = atoms[0].E[0];
            var before = e0.xy;
            // One frame at the default speed must move electron 0 along its orbit while keeping it
            // exactly R from the nucleus.
            s.Frame();
            Assert.NotEqual(before, e0.xy);
            Assert.Equal(e0.R, Vector2.Distance(e0.xy, atoms[0].xy), 2);
            Assert.True(s.F[0].ativo);
            Assert.Equal(new Vector2(150, 300), s.F[0].xy);

            // Pixels are indexed y * 800 + x, so (760, 240) lies in the right panel and (492, 252)
            // lies 12 px right of and below the central atom.
            var pixels = new Color[800 * 480];
            s.Game.GraphicsDevice.GetBackBufferData(pixels);
            Assert.Equal(Color.DarkGreen, pixels[240 * 800 + 760]);  // the green screen
            Assert.Equal(Color.White, pixels[30 * 800 + 760]);  // its + mark
            Assert.Equal(Color.White, pixels[(240 + 12) * 800 + 480 + 12]);  // the central nucleus
        }

        [Fact]
        public void PlusAndMinusStepTheElementAndRebuildTheAtoms()
        {
            using var s = new Sim();
            // Plus steps z by one (6 to 7, giving 4 atoms); Ctrl+Plus steps by ten (7 to 17,
            // giving 2 atoms); the minus keys undo these steps.
            s.Tap(Keys.OemPlus);
            Assert.Equal((7, 4), (s.Get<int>("z"), s.A.Count(a => a != null)));
            Assert.All(s.A.Where(a => a != null), a => Assert.Equal(7, a.E.Count(e => e != null)));
            s.Tap(Keys.LeftControl, Keys.OemPlus);
            Assert.Equal((17, 2), (s.Get<int>("z"), s.A.Count(a => a != null)));
            s.Tap(Keys.LeftControl, Keys.OemMinus);
            Assert.Equal(7, s.Get<int>("z"));
            s.Tap(Keys.OemMinus);
            Assert.Equal((6, 5), (s.Get<int>("z"), s.A.Count(a => a != null)));
        }

        [Fact]
        public void HomeRebuildsTheElementAndZeroesTheCounters()
        {
            using var s = new Sim();
            s.Tap(Keys.OemPlus);
            s.Aim(new Vector2(700, 30));
            // The click fires the beam so that Home is also seen to stop firing.
            s.Click();
            var old = s.A[0];
            // Marking the old atom charged lets the carga == 0 check below fail if Home had kept
            // the old atoms.
            old.carga = 1;
            Assert.Equal(1, s.Get<int>("foton_tiros"));

            // Home keeps z at 7 but builds new atoms and zeroes every counter.
            s.Tap(Keys.Home);
            Assert.Equal(7, s.Get<int>("z"));
            Assert.All(counters, c => Assert.Equal(0, s.Get<int>(c)));
            Assert.NotSame(old, s.A[0]);
            Assert.Equal(4, s.A.Count(a => a != null && a.carga == 0));
            Assert.False(s.Get<bool>("atirafoton"));
        }

        [Fact]
        public void CtrlUpAndCtrlDownAddAndRemovePhotonsFannedAroundTheCursor()
        {
            using var s = new Sim();
            s.Aim(new Vector2(100, 200));
            s.Tap(Keys.LeftControl, Keys.Up);
            s.Tap(Keys.LeftControl, Keys.Up);
            Assert.Equal(3, s.Get<int>("nfotons"));
            // The photons' Y values are expected to be 200, then 190, then 220, all at the
            // pointer's X.
            Assert.Equal(new[] { 200f, 190f, 220f }, s.F.Where(f => f.ativo).Select(f => f.xy.Y));
            Assert.All(s.F.Where(f => f.ativo), f => Assert.Equal(100, f.xy.X));

            s.Tap(Keys.LeftControl, Keys.Down);
            Assert.Equal(2, s.Get<int>("nfotons"));
            // Ctrl+Down is expected to switch off the highest active slot, here slot 2.
            Assert.Equal(new[] { true, true, false }, s.F.Take(3).Select(f => f.ativo));
        }

        [Fact]
        public void UpAndDownTurnTheWholeBeam()
        {
            using var s = new Sim();
            s.Press(Keys.Up);
            s.Frame(3);
            // Press holds a key until the next Press, so three frames of Up give -3/60 and five
            // frames of Down then give -3/60 + 5/60 = 2/60, shared by every photon.
            Assert.All(s.F, f => Assert.Equal(-3 / 60f, f.rot, 3));
            s.Press(Keys.Down);
            s.Frame(5);
            Assert.All(s.F, f => Assert.Equal(2 / 60f, f.rot, 3));
        }

        [Fact]
        public void RightAndLeftChangeTheSpeedWithinItsBounds()
        {
            using var s = new Sim();
            s.Press(Keys.Right);
            s.Frame();
            // Right adds 1/60 per frame to vel, starting from 1.
            Assert.Equal(1 + 1 / 60f, s.Get<float>("vel"), 3);
            s.Set("vel", 3.48f);
            s.Frame(4);
            // Unbounded, 3.48 + 4/60 would be about 3.547; the test expects the speed to stop
            // within one step of 3.5.
            Assert.InRange(s.Get<float>("vel"), 3.5f, 3.5f + 1 / 60f);
            s.Press(Keys.Left);
            s.Set("vel", .02f);
            s.Frame(4);
            // Likewise .02 - 4/60 would be about -0.047; the test expects the speed to stop within
            // one step below zero.
            Assert.InRange(s.Get<float>("vel"), -1 / 60f, 0f);
        }

        [Fact]
        public void ClickFiresTheBeamWhichReArmsAtTheCursorOnceItLeaves()
        {
            using var s = new Sim();
            s.Aim(new Vector2(700, 30));
            s.Aim(new Vector2(680, 60));
            Assert.Equal(new Vector2(680, 60), s.F[0].xy);
            s.Click();
            Assert.True(s.Get<bool>("atirafoton"));
            // The two frames of the click move the fired photon 10 px right of 680.
            Assert.Equal(690, s.F[0].xy.X, 2);
            // A second click while the beam is in flight must not count another shot.
            s.Click();
            Assert.Equal(1, s.Get<int>("foton_tiros"));

            // Steps at most 40 frames, stopping once the beam has left and firing has ended.
            for (int i = 0; i < 40 && s.Get<bool>("atirafoton"); i++)
                s.Frame();
            Assert.False(s.Get<bool>("atirafoton"));
            // One more frame puts the photon back at the last pointer position.
            s.Frame();
            Assert.True(s.F[0].ativo);
            Assert.Equal(new Vector2(680, 60), s.F[0].xy);
        }

        [Fact]
        public void PhotonOverAnElectronFreesItAndIonisesItsAtom()
        {
            using var s = new Sim();
            var target = s.Ionise();

            Assert.False(target.ligado);
            // Electron 5 sits in shell 2 at -11, and absorbing the photon's 50 leaves it 39.
            Assert.Equal(-11 + 50, target.EL);
            Assert.Equal(50, s.F[0].Ef);
            Assert.Equal(1, s.A[0].carga);
            Assert.Equal(1, s.Get<int>("foton_elet"));
            Assert.Equal(0, s.Get<int>("foton_decaimento"));
        }

        [Fact]
        public void FreedElectronFliesAtASpeedSetByItsEnergy()
        {
            using var s = new Sim();
            var target = s.Ionise();
            var from = target.xy;
            s.Set("vel", 1f);
            s.Frame();
            // With vel 1, one frame carries the electron EL * 10 / 60 = 39 * 10 / 60 = 6.5 px.
            Assert.Equal(target.EL * 10 / 60, Vector2.Distance(from, target.xy), 2);
        }

        [Fact]
        public void ElectronAboveAVacancyDropsIntoItAndEmitsAPhotonUpRight()
        {
            using var s = new Sim();
            s.Still();
            var inner = s.A[0].E[0];
            var outer = s.A[0].E[5];
            s.Aim(inner.xy);
            // Freeing the inner electron E[0] leaves a shell-1 vacancy for the outer E[5] to fill.
            s.Click();

            Assert.Equal(1, s.Get<int>("foton_decaimento"));
            // The two electrons are expected to swap array slots, and the dropped one to take
            // shell-1 radius 35 and energy -13.
            Assert.Same(outer, s.A[0].E[0]);
            Assert.Same(inner, s.A[0].E[5]);
            Assert.True(outer.ligado);
            Assert.Equal((35f, -13f), (outer.R, outer.EL));
            Assert.True(outer.decai);
            // An angle between -π/2 and -0.4π points up and to the right, since screen Y grows
            // downward.
            Assert.InRange(outer.fotrot, -MathHelper.PiOver2, -.4f * MathHelper.Pi);

            var from = outer.fotdecaixy;
            s.Set("vel", 1f);
            s.Frame(3);
            // After three frames the decay photon must have moved up, and not to the left beyond a
            // small tolerance.
            Assert.True(outer.fotdecaixy.X > from.X - .01f && outer.fotdecaixy.Y < from.Y);
        }

        [Fact]
        public void ShiftOverAnElectronInspectsItWhileAimingOnePhoton()
        {
            using var s = new Sim();
            s.Still();
            var target = s.A[0].E[3];
            s.Aim(target.xy);
            s.Press(Keys.LeftShift);
            s.Frame();
            Assert.Same(target, s.Get<eletron>("e_estat"));
            // Electron 3 of atom 0 is expected to belong to atom 0, in shell 2, bound, at -11.
            Assert.Equal((0, 2, true, -11f), (target.dono, target.n, target.ligado, target.EL));

            // With two photons aimed, holding Shift no longer selects an electron.
            s.Tap(Keys.LeftControl, Keys.Up);
            s.Press(Keys.LeftShift);
            s.Frame();
            Assert.Null(s.Get<eletron>("e_estat"));
        }

        [Fact]
        public void EscapeClosesTheWindow()
        {
            using var s = new Sim();
            Assert.False(s.Exiting);
            // Escape must set the platform's exiting flag within one frame.
            s.Press(Keys.Escape);
            s.Frame();
            Assert.True(s.Exiting);
        }
    }
}
