/*
 * Plain record for one photon with an id, an ativo flag, a texture, a Vector2 position and float
 * values; it has no methods, so callers fill every field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Compton
{
    class foton
    {
        public int id;
        public bool ativo;
        public Texture2D fig;
        public Vector2 xy;
        public float v;
        public float Ef;
        public float rot;
    }
}
