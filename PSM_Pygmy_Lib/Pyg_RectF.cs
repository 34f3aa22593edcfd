/*
 * Float rectangle stored as left, top, width and height. Right, bottom and midpoints are derived
 * on each read. A subtractor of 1 is applied when the last width or height assigned through its
 * property exceeded 1, which makes right and bottom inclusive pixel edges. The rectangle offers
 * inclusive point and overlap tests, conversion between screen-relative and pixel units, and
 * scaling that keeps the midpoint fixed.
 */
using Sce.PlayStation.Core;

namespace PSM_Pygmy_Lib
{
    public class Pyg_RectF
    {
        private float mL;
        private float mT;
        private float mHeight;
        private float mWidth;
        /// <summary>
        /// Shared by both axes, so whichever of Width or Height was assigned last decides its value
        /// for both.
        /// </summary>
        private float mSubtractor; // Used to compute bottom/right coords correctly.

        #region Getters/Setters
        public float Left
        {
            get { return mL; }
            set { mL = value; }
        }

        public float Right
        {
            // With Left 10 and Width set to 20, the subtractor is 1 and Right is 29. Constructors
            // that assign mWidth directly leave the subtractor at 0.
            get { return mL + mWidth - mSubtractor; }
        }

        public float Top
        {
            get { return mT; }
            set { mT = value; }
        }

        public float Bottom
        {
            get { return mT + mHeight - mSubtractor; }
        }

        public float Height
        {
            get { return mHeight; }
            set
            {
                // Setting Height to 0.5 after Width 20 switches the subtractor back to 0, so Right
                // becomes 30.
                mHeight = value;
                if (mHeight > 1.0f)
                    mSubtractor = 1.0f;
                else
                    mSubtractor = 0.0f;
            }
        }

        public float Width
        {
            get { return mWidth; }
            set
            {
                mWidth = value;
                if (mWidth > 1.0f)
                    mSubtractor = 1.0f;
                else
                    mSubtractor = 0.0f;
            }
        }

        public float MidPointX
        {
            get { return mL + (mWidth - mSubtractor) * 0.5f; }
        }

        public float MidPointY
        {
            get { return mT + (mHeight - mSubtractor) * 0.5f; }
        }

        public Vector2 v2TopLeft
        {
            get { return new Vector2(mL, mT); }
        }

        public Vector2 v2BottomRight
        {
            get { return new Vector2(Right, Bottom); }
        }

        public Vector2 v2WidthHeight
        {
            get { return new Vector2(Width, Height); }
        }

        public float AspectRatio
        {
            get
            {
                // Returns 0 rather than dividing when either side is zero.
                if (mWidth != 0 && mHeight != 0)
                    return mWidth / mHeight;
                else
                    return 0.0f;
            }
        }
        #endregion

        #region Constructors
        #region Direct Constructors
        public Pyg_RectF()
            : this(0, 0, 0, 0) {
        }
        /// <summary>
        /// Copies the source's derived Right and Bottom, not its width. A source at Left 10 with
        /// Width 20 set through the property gives a copy of width 19 with subtractor 0, so the
        /// right edge is still 29.
        /// </summary>
        public Pyg_RectF(Pyg_RectF pRect)
            : this(pRect.Left, pRect.Top, pRect.Right, pRect.Bottom) {
        }
        public Pyg_RectF(Vector2 v2TopLeft, Vector2 v2BottomRight)
            : this(v2TopLeft.X, v2TopLeft.Y, v2BottomRight.X, v2BottomRight.Y) {
        }
        public Pyg_RectF(int left,
                     int top,
                     int right,
                     int bottom)
            : this((float)left, (float)top, (float)right, (float)bottom) {
        }
        /// <summary>
        /// Writes the fields directly, so the subtractor keeps its default of 0.
        /// </summary>
        public Pyg_RectF(float left, float top, Vector2 v2WidthHeight) {
            mL = left;
            mT = top;
            mWidth = v2WidthHeight.X;
            mHeight = v2WidthHeight.Y;
        }
        /// <summary>
        /// Width and height are computed as plain differences, and the subtractor stays 0. So
        /// (10,10,30,30) reports Right 30.
        /// </summary>
        public Pyg_RectF(float left, float top, float right, float bottom) {
            Left = left;
            Top = top;
            mWidth = right - left;
            mHeight = bottom - top;
        }
        #endregion
        #endregion

        #region Comparers
        public bool Contains(float x, float y) {
            // Every edge is inclusive, so points on the border count as inside.
            if (x >= Left && x <= Right && y >= Top && y <= Bottom)
                return true;
            else
                return false;
        }

        public bool Contains(Vector2 v2Point) {
            return Contains(v2Point.X, v2Point.Y);
        }
        #endregion

        #region Operations
        /// <summary>
        /// For this, only convert the parameters left, top, width and height since right and bottom are the only other parameters used in calculations, and those are derived. It wastes precision to do anything else.
        /// </summary>
        public void ConvertRelativeToPixel()
        {
            // Multiplies by the current screen size and leaves the subtractor unchanged. Relative
            // 0.25 on a 960-wide screen becomes 240.
            float pixelWidth = Pyg_Graphics.mpInstance.GContext.Screen.Width;
            float pixelHeight = Pyg_Graphics.mpInstance.GContext.Screen.Height;

            float tempLeft = mL * pixelWidth;
            float tempTop = mT * pixelHeight;
            mWidth *= pixelWidth;
            mHeight *= pixelHeight;
            mL = tempLeft;
            mT = tempTop;
        }

        public void ConvertPixelToRelative(float pixelWidth, float pixelHeight)
        {
            float tempL = mL / pixelWidth;
            float tempT = mT / pixelHeight;
            mWidth /= pixelWidth;
            mHeight /= pixelHeight;
            // Relative sizes are fractions, so the pixel-edge subtractor is cleared.
            mSubtractor = 0.0f;
            mL = tempL;
            mT = tempT;
        }
        #endregion

        #region Movement/Scale
        public void ScaleAboutCenter(float fScale)
        {
            // The midpoint is read before the size changes, so the rectangle grows around it. With
            // Left 0 and Width 10, the midpoint is 5, and scale 2 gives Width 20 and Left -5. The
            // fields are written directly, so the subtractor is left as it was.
            float fCenX = MidPointX;
            float fCenY = MidPointY;
            mHeight *= fScale;
            mWidth *= fScale;
            mL = fCenX - mWidth / 2.0f;
            mT = fCenY - mHeight / 2.0f;
        }
        #endregion

        #region Collision Detection
        public bool InteresectsRect(Pyg_RectF pRect)
        {
            // Checks whether either rectangle lies wholly to one side of the other. Because the
            // tests are strict, rectangles that only share an edge count as intersecting.
            bool bNoIntersect = (pRect.Left > this.Right ||
                                pRect.Right < this.Left ||
                                pRect.Top > this.Bottom ||
                                pRect.Bottom < this.Top);

            return (!bNoIntersect);
        }
        #endregion

    }
}
