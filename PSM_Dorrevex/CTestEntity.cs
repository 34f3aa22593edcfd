/*
 * Base for monsters: holds a position and animation state, which subclasses advance in Update.
 */
using Sce.PlayStation.Core;
using PSM_Pygmy_Lib;

// モンスター基底クラス

namespace PSM_Dorrevex
{
    public abstract class CTestEntity
    {
        public Vector2 mPos;
        public Pyg_SpriteAnimation_State mpAnimState;

        public abstract void Update(float fTime);
    }
}
