/*
 * Holds the state of one electron as public fields, with limpar returning every field except dono
 * and fotdecai to a default value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Compton
{
    class eletron
    {
        public bool ligado;
        public int dono;
        public float EL;//eletron livre
        public float ang;
        public Texture2D fig;
        public Vector2 xy;
        public float v;
        public float teta;
        public float R;//raio do eletron na orbita
        public int n;//camada da orbita do eletron
        public Texture2D traj;
        public Texture2D fotdecai;
        public Vector2 fotdecaixy;
        public float fotrot;
        public bool decai;
        /// <summary>
        /// Because limpar leaves dono and fotdecai untouched, a reused instance keeps them until a
        /// caller sets them again.
        /// </summary>
        public void limpar()
        {
            this.ligado = false;
            this.decai = false;
            this.EL = 0.0f;
            this.ang = 0.0f;
            this.fotrot = 0.0f;
            this.fig = null;
            this.traj = null;
            // new Vector2() is (0, 0), so xy and fotdecaixy return to the origin.
            this.xy = new Vector2();
            this.fotdecaixy = new Vector2();
            this.v = 0;
            this.teta = 0;
            // n resets to 1 rather than 0, the innermost shell.
            n = 1;
            R = 0;
        }
    }
}
