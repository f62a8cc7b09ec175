using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System;

namespace Compton
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        int z = 6;
        float vel;
        int natomos, valencia;
        System.Random aleat = new Random();
        KeyboardState estadoagora;
        MouseState mouseagora;

        int foton_decaimento, foton_captura, foton_tiros, foton_elet, elet_elet;
        SpriteFont estat;
        Vector2 estat_xy;
        Texture2D anteparo;
        Vector2 anteparo_xy;
        int anteparo_esp;

        foton[] F = new foton[10];
        // Criei uma PDA de no máximo 10 fótons, porém é possível usar toda ela ou criar uma pilha com 10 posições. Como
        // ainda não estou acostumado com alocação dinâmica, optei por uma PDA e fui manejando por parâmetros bools
        float espfoton;
        int nfotons, fotonsmortos;
        SpriteFont foton_estat;
        Vector2 foton_estat_xy;
        eletron e_estat;
        bool atirafoton;
        float fotondec_v;

        atomo [] A = new atomo [10];

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            foton_decaimento = 0;
            foton_captura = 0;
            foton_elet = 0;
            foton_tiros = 0;
            elet_elet = 0;
            vel = 1;
            // Valence read off the row of the periodic table: inside each row the count restarts
            // at the noble gas before it, and within the transition and inner-transition blocks it
            // is held at 2. Example: z = 6 gives 6 - 2 = 4; z = 26 falls in 21..30 and gives 2; z
            // = 31 gives 31 - 30 = 1.
            valencia = (z < 3 ? z : (z < 11 ? z - 2 : (z < 19 ? z - 10 : (z < 21 ? z - 18 : (z < 37 ? z < 31 ? 2 : z - 30 : (z < 39 ? z - 36 : (z < 55 ? z < 49 ? 2 : z - 48 : (z < 57 ? z - 54 : (z < 87 ? z < 81 ? 2 : z - 80 : (z < 89 ? z - 86 : (z < 113 ? 2 : z - 112)))))))))));
            // Atom count is the number of partners needed to complete the octet plus the central
            // atom. z = 6 gives 8 - 4 + 1 = 5 atoms; z = 1 gives 2, and z = 2 gives 0 + 1 = 1.
            // This count must stay at or below 10, the length of A.
            natomos = (z < 3 ? (z == 1 ? 1 : 0) : 8 - valencia) + 1;
            // "natomos" determina o número de átomos com valência correspondente inicialmente
            // Códigos usados pela Wikipédia para determinar a valência

            for (int a = 0; a < F.Length; a++)
                F[a] = new foton { xy = new Vector2(0, graphics.PreferredBackBufferHeight / 2), v = 300, Ef = 100, rot = 0 };
            // Instancia de cara no início os fótons colocando-as na margem esquerda
            F[0].ativo = true;
            atirafoton = false;  // Variável para "botar" os fótons em movimento
            nfotons = 1;
            fotonsmortos = 0;
            espfoton = 10;
            foton_estat_xy = F[0].xy + new Vector2(0, 5);
            fotondec_v = 200;

            estat_xy = new Vector2(1, 1);

            anteparo_xy = new Vector2(.9f * graphics.PreferredBackBufferWidth, 0);
            anteparo_esp = 80;

            for (int c = 0; c < natomos; c++)
            {
                A[c] = new atomo { id = c, dist = 100, Z = z };
                // Per-atom binding threshold of -2.2 times the shell count of Z. Z = 6 is below
                // 10, so EL = -4.4. Electrons are compared against -x.EL, which is +4.4, to choose
                // between ricochet and capture.
                A[c].EL = -2.2f * (A[c].Z < 2 ? 1 : (A[c].Z < 10 ? 2 : (A[c].Z < 28 ? 3 : (A[c].Z < 60 ? 4 : (A[c].Z < 92 ? 5 : (A[c].Z < 110 ? 6 : 7))))));
                // Atom 0 sits at the centre, and the others sit on a circle of radius dist around
                // it, spaced 2π/(natomos-1) apart. When natomos is 1 only c == 0 runs, so the
                // division by natomos - 1 = 0 is never reached.
                A[c].xy = (c == 0 ? new Vector2(.6f * graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight / 2) : new Vector2(.6f * graphics.PreferredBackBufferWidth + A[c].dist * Convert.ToSingle(Math.Sin(c * 2 * Math.PI / (natomos - 1))), graphics.PreferredBackBufferHeight / 2 + A[c].dist * Convert.ToSingle(Math.Cos(c * 2 * Math.PI / (natomos - 1)))));
                // One electron per proton. This assumes atomo.E holds at least Z entries, with Z
                // running up to 118.
                for (int a = 0; a < A[c].Z; a++)
                {
                    // Shell index from the electron index, with cut points at 2, 10, 28, 60, 92
                    // and 110. Example: a = 5 gives shell 2, so R = 45, EL = -11 and v = 3 - 0.01
                    // = 2.99.
                    int camada = (a < 2 ? 1 : (a < 10 ? 2 : (a < 28 ? 3 : (a < 60 ? 4 : (a < 92 ? 5 : (a < 110 ? 6 : 7))))));
                    A[c].E[a] = new eletron
                    {
                        dono = c,
                        ligado = true,
                        decai = false,
                        fotrot = 0,
                        ang = 0,
                        xy = new Vector2(graphics.PreferredBackBufferWidth / 2, graphics.PreferredBackBufferHeight / 2),
                        teta = 0 + aleat.Next(-31415, 31415) / 10000f,
                        n = camada,
                        R = 25 + 10 * camada,
                        EL = -15 + 2 * camada,
                        v = 3 - .001f * (camada * a)
                    };
                }
            }

            base.Initialize();
            spriteBatch.Dispose();  // the one LoadContent just made
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch?.Dispose();
            spriteBatch = new SpriteBatch(GraphicsDevice);

            foreach (var a in A)
            {
                if (a != null)
                {
                    a.fig = Content.Load<Texture2D>("nucleo");
                    a.texto = Content.Load<SpriteFont>("escrita");
                    foreach (var b in a.E)
                    {
                        if (b != null)
                        {
                            b.fig = Content.Load<Texture2D>("eletron2");
                            b.fotdecai = Content.Load<Texture2D>("fotonB");
                            b.traj = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);

                            // Cria efetivamente a linha da trajetória dos eletrons
                            b.traj.SetData(new uint[] { 0xFFFFFF }, 0, b.traj.Width * b.traj.Height);
                        }
                    }
                }
            }

            foreach (var c in F)
            {
                c.fig = Content.Load<Texture2D>("foton");
            }
            foton_estat = Content.Load<SpriteFont>("escrita");
            estat = Content.Load<SpriteFont>("escrita");
            anteparo = new Texture2D(GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            anteparo.SetData(new uint[] { 0xFFFFFF }, 0, anteparo.Width * anteparo.Height);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            KeyboardState lastkey = estadoagora;
            MouseState lastmouse = mouseagora;

            // Permite sair clicando em Back ou em Esc (se é fullscreen)
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            /// Reset em Z
            if (Keyboard.GetState().IsKeyDown(Keys.Home))
            {
                A = new atomo[10];
                // Initialize reads only z, so a reset keeps the current element. A is emptied
                // first so that no atoms from the previous count are left behind when natomos
                // shrinks.
                this.Initialize();  // É o reset geral porém sem mudar Z
            }

            /// Alternar Z
            estadoagora = Keyboard.GetState();
            // Edge-triggered through lastkey, so holding the key steps Z only once. z < 118 caps
            // the element at 118.
            if (estadoagora.IsKeyDown(Keys.OemPlus) && lastkey.IsKeyUp(Keys.OemPlus) && z < 118)
            {
                A = new atomo[10];
                // With Ctrl held the step is 10 up to z = 108; above that it is 1, so z never
                // passes 118.
                z += (estadoagora.IsKeyDown(Keys.LeftControl) ? z <= 108 ? 10 : 1 : 1);  // Se segurar ctrl, ele aumenta Z de 10 em 10
                this.Initialize();  // Inicializa os novos 'Z's
            }
            if (estadoagora.IsKeyDown(Keys.OemMinus) && lastkey.IsKeyUp(Keys.OemMinus) && z > 1)
            {
                A = new atomo[10];
                // The Ctrl step of 10 is used only when z > 10, so z never drops below 1.
                z -= (estadoagora.IsKeyDown(Keys.LeftControl) ? z > 10 ? 10 : 1 : 1);
                this.Initialize();
            }

            /// Removendo fótons
            if (estadoagora.IsKeyDown(Keys.Down) && !atirafoton)
            {
                // The photon count can only be changed while aiming, not in flight. It is
                // edge-triggered and stays at 1 or more.
                if (!lastkey.IsKeyDown(Keys.Down) && (estadoagora.IsKeyDown(Keys.LeftControl) || estadoagora.IsKeyDown(Keys.RightControl)) && nfotons > 1)
                {
                    nfotons--;
                    // Deactivates the old top slot, which after the decrement is F[nfotons].
                    F[nfotons].ativo = false; // Só desativa, não necessita apaga-lo
                }
                else if (!estadoagora.IsKeyDown(Keys.LeftControl))
                    foreach (var c in F)
                    {
                        c.rot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
            }

            /// Adicionando mais fótons
            if (estadoagora.IsKeyDown(Keys.Up) && !atirafoton)
            {
                if (!lastkey.IsKeyDown(Keys.Up) && (estadoagora.IsKeyDown(Keys.LeftControl) || estadoagora.IsKeyDown(Keys.RightControl)) && nfotons < F.Length)
                {
                    nfotons++;
                    // After the increment, nfotons - 1 is the slot being added, which keeps slots
                    // 0..nfotons-1 active.
                    F[nfotons-1].ativo = true; // Representa que o foton F da posição nfotons foi ativado
                }
                else if (!estadoagora.IsKeyDown(Keys.LeftControl))
                    foreach (var c in F)
                    {
                        c.rot -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
            }

            /// Alternar velocidade
            if (estadoagora.IsKeyDown(Keys.Right) && vel < 3.5)
                vel += (float)(gameTime.ElapsedGameTime.TotalSeconds);
            // Speed can go slightly below zero, by up to one frame's step, because the check runs
            // before the decrement.
            if (estadoagora.IsKeyDown(Keys.Left) && vel >=0)
                vel -= (float)(gameTime.ElapsedGameTime.TotalSeconds);

            /// Dispara Fótons
            mouseagora = Mouse.GetState();
            if (mouseagora.LeftButton == ButtonState.Pressed && lastmouse.LeftButton == ButtonState.Released)
            {
                // A shot is counted only on a fresh click while the beam is idle. Clicking again
                // in flight counts nothing.
                foton_tiros += (atirafoton ? 0 : 1);
                atirafoton = true;
            }

            /// Posiciona o conjunto de fotons inicial na posição do mouse
            if (!atirafoton)
            {
                for (int a = 0; a < F.Length; a++)
                {
                    // Paralelizando para melhor o efeito de um 'flash': Um 'flash' não é um fóton, e sim
                    // vários fótons paralelos
                    if (F[a].ativo)
                    {
                        // Alternating offsets fan the beam out around the cursor. With espfoton =
                        // 10, slots 0..3 land at Y+0, Y-10, Y+20, Y-30.
                        F[a].xy.Y = mouseagora.Y + a * (float)Math.Pow(-1, a) * espfoton;
                        F[a].xy.X = mouseagora.X;
                    }
                }
            }

            /// Atira os fótons dada condição da condicional acima
            if (atirafoton)
            {
                foreach (var c in F)
                {
                    if (c.ativo)
                    {
                        c.xy.X += Convert.ToSingle(Math.Cos(c.rot)) * c.v * vel * (float)(gameTime.ElapsedGameTime.TotalSeconds);
                        c.xy.Y += Convert.ToSingle(Math.Sin(c.rot)) * c.v * vel * (float)(gameTime.ElapsedGameTime.TotalSeconds);
                        // Altera a posição do fóton

                        if ((c.ativo && c.xy.X > graphics.PreferredBackBufferWidth) || c.xy.X < 0 || c.xy.Y > graphics.PreferredBackBufferHeight || c.xy.Y < 0)
                        {
                            // Every removed photon adds to fotonsmortos. The beam re-arms when
                            // that count equals nfotons, so each removal must be counted exactly
                            // once.
                            fotonsmortos++;
                            c.ativo = false;
                        }
                    }
                }
            }

            // Reposiciona os fótons para o modo FIRE
            if (nfotons == fotonsmortos)
            {
                // Re-arm: resets direction and energy for every active slot and returns to aiming
                // mode.
                for (int a = 0; a < nfotons; a++)
                {
                    F[a].ativo = true;
                    F[a].rot = 0;
                    F[a].Ef = 100;
                }
                atirafoton = false;
                fotonsmortos = 0;
            }

            /// Faz as interações da classe atomo: eletrons e fótons, internamente e entre átomos
            foreach (atomo a in A)
            {
                if (a != null)
                {
                    /// Interação com fótons
                    foreach (foton c in F)
                        if (atirafoton && c.ativo && c.xy.X > a.xy.X - a.fig.Width / 2 && c.xy.X < a.xy.X + a.fig.Width / 2 && c.xy.Y > a.xy.Y - a.fig.Height / 2 && c.xy.Y < a.xy.Y + a.fig.Height / 2)
                        {
                            // A photon that hits a nucleus is absorbed and counts toward re-arming
                            // the beam.
                            fotonsmortos++;
                            c.ativo = false;
                        }

                    for (int b = 0; b < a.Z; b++)
                    {
                        if (a.E[b] != null)
                        {
                            /// Excitação dos eletrons por fótons
                            for (int c = 0; c < F.Length; c++)
                            {
                                // Scattering happens only when half the photon energy lifts the
                                // electron above zero. With Ef = 100, any electron with EL above
                                // -50 qualifies. Ef halves on each hit, so repeated hits do so
                                // less and less. Only active photons scatter.
                                if (atirafoton && F[c].ativo && F[c].xy.X >= a.E[b].xy.X - a.E[b].fig.Width / 2 && F[c].xy.X <= a.E[b].xy.X + a.E[b].fig.Width / 2 && F[c].xy.Y >= a.E[b].xy.Y - a.E[b].fig.Height / 2 && F[c].xy.Y <= a.E[b].xy.Y + a.E[b].fig.Height / 2 && a.E[b].EL + 0.5 * F[c].Ef > 0)
                                {
                                    F[c].rot += Convert.ToSingle(aleat.Next(-10, 10) * Math.PI / 40); // Espalhamento do fóton
                                    // The photon is pushed off the electron sprite so the same
                                    // contact does not fire again on the next frame.
                                    F[c].xy.X += F[c].fig.Width / 2;
                                    F[c].xy.Y += F[c].fig.Height / 2;  // está na fronteira da imagem representativa do eletron
                                    a.E[b].ang += Convert.ToSingle(aleat.Next(-10, 10) * Math.PI / 60);  // Elipse
                                    a.E[b].EL += 0.5f * F[c].Ef;  // Troca de EL com fóton: Eletron recebe metade da EL do fóton
                                    F[c].Ef *= 0.5f; // Fóton perde metade da energia
                                    if (a.E[b].ligado)
                                        a.carga++;  // Se eletron não era livre -> deixa de ser
                                    a.E[b].ligado = false;
                                    foton_elet++;
                                }
                            }

                            /// Indicação do eletron que será ionizado
                            if (!atirafoton && nfotons == 1 && (Keyboard.GetState().IsKeyDown(Keys.LeftShift) || Keyboard.GetState().IsKeyDown(Keys.RightShift)))
                            {
                                if (a.E[b].xy.X >= F[0].xy.X - F[0].fig.Width / 2 && a.E[b].xy.X <= F[0].xy.X + F[0].fig.Width / 2 && a.E[b].xy.Y >= F[0].xy.Y - F[0].fig.Height / 2 && a.E[b].xy.Y <= F[0].xy.Y + F[0].fig.Height / 2)
                                {
                                    foton_estat_xy = F[0].xy + new Vector2(-F[0].fig.Width, F[0].fig.Height / 2);
                                    e_estat = a.E[b];
                                }
                            }
                            else
                                e_estat = null;

                            /// Decaimento de eletrons c/ decaimento do EL (E>0) e de um fóton
                            if (a.carga > 0 && !a.E[b].ligado && b < a.Z - a.carga && a.E[a.Z - a.carga].ligado)
                            {
                                eletron sobe = a.E[b];
                                eletron desce = a.E[a.Z - a.carga];
                                a.E[b] = desce;
                                a.E[b].R = sobe.R;
                                // The descending electron takes the radius and the shell energy of
                                // the slot it fills.
                                a.E[b].EL = -15 + 2 * (b < 2 ? 1 : (b < 10 ? 2 : (b < 28 ? 3 : (b < 60 ? 4 : (b < 92 ? 5 : (b < 110 ? 6 : 7))))));
                                a.E[a.Z - a.carga] = sobe;
                                // Emission angle in [-π/2, -0.4π) radians, so decay photons head
                                // up-right.
                                a.E[b].fotrot += Convert.ToSingle(aleat.Next(-100, -80) * Math.PI / 200); //  Decai num fóton com ângulo arbitrário
                                a.E[b].decai = true;
                                foton_decaimento++;
                            }

                            /// Movimento dos fotons de decaimento eletronico
                            if (a.E[b].decai)
                            {
                                a.E[b].fotdecaixy.X += Convert.ToSingle(Math.Cos(a.E[b].fotrot)) * fotondec_v * vel * (float)(gameTime.ElapsedGameTime.TotalSeconds);
                                a.E[b].fotdecaixy.Y += Convert.ToSingle(Math.Sin(a.E[b].fotrot)) * fotondec_v * vel * (float)(gameTime.ElapsedGameTime.TotalSeconds);
                            }
                            else
                                a.E[b].fotdecaixy = a.E[b].xy;

                            if (a.E[b].fotdecaixy.X > graphics.PreferredBackBufferWidth || a.E[b].fotdecaixy.X < 0 || a.E[b].fotdecaixy.Y > graphics.PreferredBackBufferHeight || a.E[b].fotdecaixy.Y < 0)
                            {
                                // Once off screen, the decay photon stops and its angle resets, so
                                // the next += on fotrot starts from zero.
                                a.E[b].decai = false;
                                a.E[b].fotrot = 0;
                            }

                            /// Evolução do eletron no caminho de ditado por n
                            if (a.E[b].ligado)
                            {
                                if (a.E[b].n % 2 == 0)   // Troca o sentido a cada camada (par/impar)
                                    a.E[b].teta += a.E[b].v * vel * (float)(gameTime.ElapsedGameTime.TotalSeconds);
                                else
                                    a.E[b].teta -= a.E[b].v * vel * (float)(gameTime.ElapsedGameTime.TotalSeconds);
                                a.E[b].xy.X = a.xy.X + Convert.ToSingle(a.E[b].R * Math.Cos(a.E[b].teta));
                                a.E[b].xy.Y = a.xy.Y + Convert.ToSingle(a.E[b].R * Math.Sin(a.E[b].teta));
                            }

                            /// Evolução dos eletrons expelidos
                            if (!a.E[b].ligado && a.E[b].EL != 0)
                            {
                                // A free electron's speed is proportional to its EL. EL = 0
                                // freezes it, which is what the wall and screen-edge rules depend
                                // on.
                                a.E[b].xy.X += a.E[b].EL * 10f * vel * Convert.ToSingle(Math.Cos(a.E[b].ang)) * (float)(gameTime.ElapsedGameTime.TotalSeconds);
                                a.E[b].xy.Y += a.E[b].EL * 10f * vel * Convert.ToSingle(Math.Sin(a.E[b].ang)) * (float)(gameTime.ElapsedGameTime.TotalSeconds);
                                foreach (atomo x in A)
                                    if (x != null)
                                    {
                                        /// Ricochete entre eletrons de camadas diferentes
                                        if (a.E[b].EL > -x.EL)
                                            for (int c = 0; c < x.Z; c++)
                                            {
                                                /// Condição para considerar ricochete
                                                if (a.E[b].R != x.E[c].R && a.E[b].xy.X >= x.E[c].xy.X - x.E[c].fig.Width / 2 && a.E[b].xy.X <= x.E[c].xy.X + x.E[c].fig.Width / 2 && a.E[b].xy.Y >= x.E[c].xy.Y - x.E[c].fig.Height / 2 && a.E[b].xy.Y <= x.E[c].xy.Y + x.E[c].fig.Height / 2 && 0.5 * a.E[b].EL + x.E[c].EL > 0)
                                                {
                                                    elet_elet++;
                                                    a.E[b].ang = Convert.ToSingle(aleat.Next(-10, 10) * Math.PI / 60); // Elipse
                                                    x.E[c].ang = Convert.ToSingle(aleat.Next(-10, 10) * Math.PI / 60);  // Elipse
                                                    a.E[b].xy.X -= a.E[b].fig.Width / 2;  // + na parte do eletron externo
                                                    a.E[b].xy.Y -= a.E[b].fig.Height / 2;
                                                    x.E[c].xy.X += a.E[b].fig.Width / 2;  // - na parte do eletron interno
                                                    x.E[c].xy.Y += a.E[b].fig.Height / 2;
                                                    // Like photon scattering: the target gains half the
                                                    // incoming EL, and the incoming electron keeps half.
                                                    x.E[c].EL += 0.5f * a.E[b].EL;
                                                    a.E[b].EL *= 0.5f;
                                                    if (x.E[c].ligado)
                                                        x.carga++;
                                                    x.E[c].ligado = false;
                                                }
                                            }

                                        /// Absorção em outros átomos
                                        if (a.E[b].EL <= -x.EL && x.carga > 0 && (Math.Abs(a.E[b].xy.X - x.xy.X) < (x.fig.Width / 2 + 10 * (x.Z < 2 ? 1 : x.Z < 10 ? 2 : x.Z < 28 ? 3 : x.Z < 60 ? 4 : x.Z < 92 ? 5 : x.Z < 110 ? 6 : 7)) && Math.Abs(a.E[b].xy.Y - x.xy.Y) < (x.fig.Height / 2 + 10 * (x.Z < 2 ? 1 : x.Z < 10 ? 2 : x.Z < 28 ? 3 : x.Z < 60 ? 4 : x.Z < 92 ? 5 : x.Z < 110 ? 6 : 7))))
                                                    if (a.E[b].dono != x.id && !a.E[b].ligado)  // Essa é a condição necessária para captura OU INCLUSÃO dependendo do eletron ser ou não do átomo
                                                    {
                                                        // Permuta entre eletrons
                                                        int camadanova = x.Z - x.carga;
                                                        // Swap: the foreign electron takes the slot Z -
                                                        // carga and becomes bound there, and the bound
                                                        // electron that was in that slot is handed back into
                                                        // a's array.
                                                        eletron sobe = x.E[camadanova];
                                                        x.E[camadanova] = a.E[b];
                                                        x.E[camadanova].R = sobe.R;
                                                        // Here the shell is taken from the slot index, as
                                                        // in the decay swap.
                                                        x.E[camadanova].EL = -15 + 2 * (camadanova < 2 ? 1 : camadanova < 10 ? 2 : camadanova < 28 ? 3 : camadanova < 60 ? 4 : camadanova < 92 ? 5 : camadanova < 110 ? 6 : 7);
                                                        /// Captura eletron e eletron exibe os fótons de decaimento
                                                        x.E[camadanova].ligado = true;
                                                        x.E[camadanova].fotrot += Convert.ToSingle(aleat.Next(-100, -80) * Math.PI / 200);
                                                        x.E[camadanova].decai = true;
                                                        a.E[b] = sobe;
                                                        foton_captura++;
                                                        x.carga--;
                                                    }
                                                    else
                                                    {
                                                        /// Eletron devolvido ao átomo (como livre)
                                                        if (a.E[b].dono == x.id && !a.E[b].ligado)
                                                        {
                                                            a.E[b].ligado = true;
                                                            a.E[b].fotrot += Convert.ToSingle(aleat.Next(-100, -80) * Math.PI / 200);
                                                            a.E[b].decai = true;
                                                            foton_captura++;
                                                            // Recapture by the electron's own atom lowers the
                                                            // charge, the same as a foreign capture.
                                                            x.carga--;
                                                        }
                                                    }
                                    }
                            }

                            /// Não deixa eletron sair da tela: lá permanecerá preso
                            if (a.E[b].xy.X < estat.Texture.Width + estat.Texture.Width / 2 + a.E[b].fig.Width || a.E[b].xy.Y > graphics.PreferredBackBufferHeight - a.E[b].fig.Height || a.E[b].xy.Y < a.E[b].fig.Height)
                                a.E[b].EL = 0;

                            /// Interação com o anteparo
                            if (a.E[b].xy.X >= anteparo_xy.X + 30 * (3 - a.E[b].v))
                            {
                                a.E[b].EL = 0; // Faz o eletron parar
                                a.E[b].xy.X = a.E[b].fig.Width + anteparo_xy.X + 30 * (3 - a.E[b].v);
                                a.E[b].xy.Y -= 50 * a.E[b].v * vel * (float)(gameTime.ElapsedGameTime.TotalSeconds);  // Sobe - varia conforme velocidade
                            }
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            base.Draw(gameTime);
            // Anteparo vertical
            spriteBatch.Draw(anteparo, new Rectangle(Convert.ToInt32(anteparo_xy.X), 0, anteparo_esp, graphics.PreferredBackBufferHeight), Color.DarkGreen);

            // Canhão
            spriteBatch.Draw(anteparo, new Rectangle(Convert.ToInt32(anteparo_xy.X) + 37, 20, 6, 20), Color.White); // Barrel
            spriteBatch.Draw(anteparo, new Rectangle(Convert.ToInt32(anteparo_xy.X) + 30, 27, 20, 6), Color.White); // Base
            // Canhão invertido
            spriteBatch.Draw(anteparo, new Rectangle(Convert.ToInt32(anteparo_xy.X) + 30, graphics.PreferredBackBufferHeight - 27, 20, 6), Color.White); // Base

            // Estados do programa
            spriteBatch.DrawString(estat, "Z = " + z + "\n\rFotons atirados: " + foton_tiros + "\n\rInt. foton-eletron: " + foton_elet + "\n\rInt. eletron-eletron: " + elet_elet + "\n\rEletrons capturados: " + foton_captura + "\n\rDecaimentos: " + foton_decaimento, estat_xy, Color.White);

            // Átomos e seus eletrons
            foreach (var a in A)
            {
                if (a != null)
                {
                    spriteBatch.Draw(a.fig, a.xy, null, Color.White, 0, new Vector2(a.fig.Width / 2, a.fig.Height / 2), Vector2.One, SpriteEffects.None, 0.0f);
                    // The text is offset by the width of the unsigned number, so the "+" sign
                    // spills out to the left.
                    spriteBatch.DrawString(a.texto, (a.carga == 0 ? a.carga.ToString() : "+" + a.carga.ToString()), a.xy - new Vector2(a.texto.MeasureString(a.carga.ToString()).X, a.texto.MeasureString(a.carga.ToString()).Y/2), Color.Black); // Escreve a carga em cima do núcleo
                    foreach (var b in a.E)
                    {
                        if (b != null)
                        {
                            spriteBatch.Draw(b.fig, b.xy, null, Color.White, 0, new Vector2(b.fig.Width / 2, b.fig.Height / 2), Vector2.One, SpriteEffects.None, 0.0f);
                            // Trajetória dos eletrons
                            spriteBatch.Draw(b.traj, new Rectangle(Convert.ToInt32(b.xy.X), Convert.ToInt32(b.xy.Y), 1, 1), Color.Red);
                            // Desenha os fótons de decaimento:
                            spriteBatch.Draw(b.fotdecai, b.fotdecaixy, null, Color.White, b.fotrot, new Vector2(b.fig.Width / 2, b.fig.Height / 2), b.decai ? Vector2.One : Vector2.Zero, SpriteEffects.None, 0.0f);
                        }
                    }
                }
            }

            // Desenha os fótons ativos
            foreach (var c in F)
            {
                if (c.ativo)
                    spriteBatch.Draw(c.fig, c.xy, null, Color.White, c.rot, new Vector2(c.fig.Width / 2, c.fig.Height / 2), Vector2.One, SpriteEffects.None, 0.0f);
            }

            // Shown only while aiming with a single photon and Shift held over an electron.
            // Otherwise e_estat is cleared in Update.
            spriteBatch.DrawString(foton_estat, (e_estat!=null ? "ID:" + e_estat.dono + ":" + e_estat.n + "\n\restado:" + (e_estat.ligado ? "ligado" : "livre") + "\n\rEnergia:" + e_estat.EL : ""), foton_estat_xy, Color.Aqua);

            spriteBatch.End();
            base.Update(gameTime);
        }
    }
}
