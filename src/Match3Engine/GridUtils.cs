/*
 * Extension methods that copy every cell of one grid into another, either as is or through a
 * per-cell copy function.
 */
using System;

namespace Match3Engine
{
    public static class GridUtils
    {
        public static void CopyTo<TCell>(this IGrid<TCell> source, IGrid<TCell> destination)
        {
            // The loops run over the source's width and height, so the destination is indexed
            // across that whole range whatever its own size.
            for (int x = 0; x < source.Width; x++)
            {
                for (int y = 0; y < source.Height; y++)
                {
                    destination[x, y] = source[x, y];
                }
            }
        }
        
        public static void CopyTo<TCell>(this IGrid<TCell> source, IGrid<TCell> destination, Func<TCell, TCell> copyFunc)
        {
            for (int x = 0; x < source.Width; x++)
            {
                for (int y = 0; y < source.Height; y++)
                {
                    destination[x, y] = copyFunc(source[x, y]);
                }
            }
        }
    }
}
