/*
 * Checks the rules the jobs rest on: how the element number sets valence, atom count, shells and
 * energies, the bounds on z and photon count, how the beam re-arms, and what happens when photons,
 * free electrons, shells and nuclei meet. Collision tests stop the clock with Still, or with
 * Ionise, which also frees electron 5 of the central atom; they then write positions and energies
 * directly into photons and electrons and run single frames, so each outcome comes from one known
 * contact.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Compton.Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Writes z and then taps Home, which keeps z and rebuilds the atoms for it.
        /// </summary>
        static void Element(Sim s, int z)
        {
            s.Set("z", z);
            s.Tap(Keys.Home);
        }

        [Fact]
        public void ValenceAndAtomCountFollowTheRowOfThePeriodicTable()
        {
            using var s = new Sim();
            // Each tuple is (z, valence, atom count); for example z 26 and 30 both give valence 2
            // and 7 atoms, and z 118 gives valence 6 and 3 atoms.
            var cases = new[] { (1, 1, 2), (2, 2, 1), (6, 4, 5), (10, 8, 1), (26, 2, 7), (30, 2, 7), (31, 1, 8), (48, 2, 7), (80, 2, 7), (118, 6, 3) };
            foreach (var (z, valence, atoms) in cases)
            {
                Element(s, z);
                Assert.Equal((z, valence, atoms), (z, s.Get<int>("valencia"), s.A.Count(a => a != null)));
                // Only the first `atoms` slots are checked, and each must hold z electrons.
                Assert.All(s.A.Take(atoms), a => Assert.Equal(z, a.E.Count(e => e != null)));
            }
        }

        [Fact]
        public void ShellsFollowTheElectronIndex()
        {
            using var s = new Sim();
            Element(s, 118);
            // Pairs of (electron index, shell): index 0 is shell 1, 2 to 9 shell 2, 10 to 27 shell
            // 3, 28 to 59 shell 4, 60 to 91 shell 5, 92 to 109 shell 6, 110 to 117 shell 7.
            var shells = new[] { (1, 1), (2, 2), (9, 2), (10, 3), (27, 3), (28, 4), (59, 4), (60, 5), (91, 5), (92, 6), (109, 6), (110, 7), (117, 7) };
            foreach (var (index, shell) in shells)
            {
                var e = s.A[0].E[index];
                // Shell n gives radius 25 + 10n and energy -15 + 2n, for example shell 3 gives 55
                // and -9.
                Assert.Equal((index, shell, 25f + 10 * shell, -15f + 2 * shell), (index, e.n, e.R, e.EL));
            }
            // For z 118 the atom's own EL is expected to be -2.2 * 7 = -15.4.
            Assert.Equal(-2.2f * 7, s.A[0].EL, 3);
        }

        [Fact]
        public void ElementStaysWithinOneToHundredEighteen()
        {
            using var s = new Sim();
            Element(s, 1);
            s.Tap(Keys.OemMinus);
            // At 1, neither minus key may go lower.
            s.Tap(Keys.LeftControl, Keys.OemMinus);
            Assert.Equal(1, s.Get<int>("z"));
            Element(s, 5);
            // Ctrl+Minus from 5 is expected to land on 4, not below 1.
            s.Tap(Keys.LeftControl, Keys.OemMinus);
            Assert.Equal(4, s.Get<int>("z"));
            Element(s, 110);
            s.Tap(Keys.LeftControl, Keys.OemPlus);
            // Ctrl+Plus from 110 is expected to land on 111, not above 118.
            Assert.Equal(111, s.Get<int>("z"));
            Element(s, 118);
            s.Tap(Keys.OemPlus);
            Assert.Equal(118, s.Get<int>("z"));
            Element(s, 6);
            s.Press(Keys.OemPlus);
            // Holding plus for three frames must step z only once, 6 to 7.
            s.Frame(3);
            Assert.Equal(7, s.Get<int>("z"));
        }

        [Fact]
        public void PhotonCountStaysWithinOneToTenAndChangesOnlyWhileAiming()
        {
            using var s = new Sim();
            s.Aim(new Vector2(700, 30));
            s.Tap(Keys.LeftControl, Keys.Down);
            Assert.Equal(1, s.Get<int>("nfotons"));
            Assert.True(s.F[0].ativo);
            for (int i = 0; i < 11; i++)
                s.Tap(Keys.LeftControl, Keys.Up);
            Assert.Equal(10, s.Get<int>("nfotons"));
            Assert.All(s.F, f => Assert.True(f.ativo));

            // Element resets the beam to one photon; after the click fires it, Ctrl+Up must not
            // add any.
            Element(s, 6);
            s.Click();
            s.Tap(Keys.LeftControl, Keys.Up);
            Assert.Equal(1, s.Get<int>("nfotons"));
        }

        [Fact]
        public void CtrlDownSwitchesOffTheSlotCtrlUpSwitchedOnSoTheBeamReArms()
        {
            using var s = new Sim();
            s.Aim(new Vector2(700, 30));
            foreach (var arrow in new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Up })
                s.Tap(Keys.LeftControl, arrow);
            // The slot switched off and on again comes back at Y 50, after 30 and 20.
            Assert.Equal(new[] { 30f, 20f, 50f }, s.F.Where(f => f.ativo).Select(f => f.xy.Y));

            s.Click();
            for (int i = 0; i < 40 && s.Get<bool>("atirafoton"); i++)
                s.Frame();
            Assert.False(s.Get<bool>("atirafoton"));
            // After the beam leaves, the photon count is unchanged, no photon is counted dead, and
            // all three slots re-arm.
            Assert.Equal((3, 0), (s.Get<int>("nfotons"), s.Get<int>("fotonsmortos")));
            Assert.Equal(3, s.F.Count(f => f.ativo));
        }

        [Fact]
        public void PhotonAbsorbedByANucleusReArmsTheBeam()
        {
            using var s = new Sim();
            s.Aim(s.A[2].xy);
            s.Click();
            // A photon aimed at a nucleus is absorbed during the click frames, which ends firing
            // and re-arms at once.
            Assert.False(s.Get<bool>("atirafoton"));
            Assert.True(s.F[0].ativo);
            Assert.Equal((1, 0), (s.Get<int>("foton_tiros"), s.Get<int>("foton_elet")));
        }

        [Fact]
        public void OnlyActivePhotonsScatterElectrons()
        {
            using var s = new Sim();
            s.Still();
            s.Aim(new Vector2(700, 30));
            s.Click();
            var target = s.A[0].E[5];

            // With vel 0 nothing moves by itself, so slot 1, which was never fired, is placed on
            // the electron by hand and must leave it bound.
            s.F[1].xy = target.xy;
            s.Frame();
            Assert.True(target.ligado);
            Assert.Equal(0, s.Get<int>("foton_elet"));

            // The fired slot 0 placed at the same spot must free it.
            s.F[0].xy = target.xy;
            s.Frame();
            Assert.False(target.ligado);
            Assert.Equal(1, s.Get<int>("foton_elet"));
        }

        [Fact]
        public void FreeElectronRicochetsOffAnotherShellThenIsCapturedByThatIon()
        {
            using var s = new Sim();
            var free = s.Ionise();
            var hit = s.A[1].E[0];
            free.xy = hit.xy;
            s.Frame();
            Assert.Equal(1, s.Get<int>("elet_elet"));
            Assert.False(hit.ligado);
            Assert.Equal(1, s.A[1].carga);
            // The free electron's 39 is split in half: it keeps 19.5 and the shell-1 electron it
            // hits goes from -13 to 6.5.
            Assert.Equal((19.5f, -13 + 19.5f), (free.EL, hit.EL));

            free.EL = 2;
            // Slowed to EL 2 and placed on atom 1's nucleus, it must be taken into slot 5 at the
            // shell-2 energy -11, making atom 1 neutral again.
            free.xy = s.A[1].xy;
            s.Frame();
            Assert.Same(free, s.A[1].E[5]);
            Assert.True(free.ligado);
            Assert.Equal(-11, free.EL);
            Assert.Equal((0, 1), (s.A[1].carga, s.Get<int>("foton_captura")));
        }

        [Fact]
        public void SlowFreeElectronBackOverItsAtomIsRecaptured()
        {
            using var s = new Sim();
            var free = s.Ionise();
            free.EL = 2;
            free.xy = new Vector2(300, 100);  // far up-left of every atom
            // Away from every atom, a slow free electron stays free and its atom stays charged.
            s.Frame();
            Assert.False(free.ligado);
            Assert.Equal(1, s.A[0].carga);

            free.xy = s.A[0].xy;
            s.Frame();
            Assert.True(free.ligado);
            // Recapture also starts a decay.
            Assert.True(free.decai);
            Assert.Equal((0, 1), (s.A[0].carga, s.Get<int>("foton_captura")));
        }

        [Fact]
        public void FreeElectronFreezesAtTheEdgesAndThePanelAndClimbsTheScreen()
        {
            using var s = new Sim();
            var free = s.Ionise();
            // The left area, the bottom edge and the top edge each stop a free electron, setting
            // its EL to 0.
            foreach (var at in new[] { new Vector2(150, 240), new Vector2(300, 475), new Vector2(300, 5) })
            {
                free.EL = 39;
                free.xy = at;
                s.Frame();
                Assert.Equal(0, free.EL);
            }

            s.Set("vel", 1f);
            free.EL = 39;
            free.xy = new Vector2(760, 240);
            free.ang = 0;
            s.Frame(2);
            Assert.Equal(0, free.EL);
            // Inside the panel, X is expected to be 10 + 720 + 30 * (3 - v), where v is the
            // electron's own v field.
            Assert.Equal(10 + 720 + 30 * (3 - free.v), free.xy.X, 3);
            // Over the two frames it climbs 2 * 50 * v / 60 px, that is 50 * v px per second.
            Assert.Equal(240 - 2 * 50 * free.v / 60, free.xy.Y, 3);
        }
    }
}
