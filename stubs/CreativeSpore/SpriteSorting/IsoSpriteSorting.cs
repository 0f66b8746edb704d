// Stand-in for CreativeSpore's SpriteSorting: IsoSpriteSorting.Invalidate. Not the product's code.
// Invalidate asks for an object's sprites to be sorted again (after children were added); sorting orders only
// matter to a renderer, and this stand-in has none, so there is nothing to recompute.
using UnityEngine;

namespace CreativeSpore.SpriteSorting
{
    public static class IsoSpriteSorting
    {
        public static void Invalidate(GameObject obj)
        {
        }
    }
}
