/*
 * Holds one atom's state and 118 electron slots; limpar resets the atom's number, distance,
 * texture and position, then resets each electron and stamps it with this atom's id.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Compton
{
    class atomo
    {
      /// <summary>
      /// Leaves carga, EL, texto and id unchanged, and every E slot must already hold an eletron,
      /// because a new array starts full of nulls.
      /// </summary>
      public void limpar()
      {
            Z = 0;
            dist = 0;
            fig = null;
            xy = default(Vector2);
            for (int a = 0; a < E.Length; a++)
            {
                E[a].limpar();
                E[a].dono = id;
            }
      }
      public eletron[] E = new eletron[118];
      public int id;
      public int Z = 0;
      public int carga = 0;
      public float dist = 0;
      public Texture2D fig;
      public Vector2 xy;
      public SpriteFont texto;
      public float EL = 0;

  }

}
