/*
 * Maps each gamepad key to a keyboard key. Add replaces any earlier binding with a one-key list,
 * so the last call wins. Get returns that key and throws KeyNotFoundException for an unbound
 * gamepad key.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Cars
{
    class Keymap
    {
        Dictionary<GamePadKeys, List<Keys>> bindings;

        public Keymap()
        {
            bindings = new Dictionary<GamePadKeys, List<Keys>>();
        }
        public void Add(GamePadKeys gk, Keys k)
        {
            List<Keys> lk = new List<Keys>();
            lk.Add(k);
            if (bindings.ContainsKey(gk))
            {
                bindings.Remove(gk);
                bindings.Add(gk, lk);
            }
            else
                bindings.Add(gk, lk);
        }
        public Keys Get(GamePadKeys gk)
        {
            return bindings[gk][0];
        }
    }
}
