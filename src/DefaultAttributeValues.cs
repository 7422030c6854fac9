/*
 * Supplies integer defaults for a component's size and position. The values are fixed once at
 * construction and exposed read-only.
 */
namespace QuaviRio
{
    public class DefaultAttributeValues
    {
        readonly int _Width;
        readonly int _Height;
        readonly int _Left;
        readonly int _Top;

        public int Width => _Width;
        public int Height => _Height;
        public int Left => _Left;
        public int Top => _Top;

        /// <summary>
        /// Without arguments this gives a 200 by 20 box at left 200, top 25.
        /// </summary>
        public DefaultAttributeValues( 
            int width = 200,
            int height = 20,
            int left = 200,
            int top = 25)
        {
            this._Width = width;
            this._Height = height;
            this._Left = left;
            this._Top = top;
        }
    }
}
