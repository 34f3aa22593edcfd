/*
 * Holds named tile sprites and runs their per-frame work in dictionary enumeration order: giving
 * each sprite's batch a contiguous quad range, drawing main and PiP sprites, and terminating
 * sprites. Removal is deferred: RemoveSprite and RemoveAll only record entries in a second
 * dictionary, and those sprites are still laid out and drawn until CleanUp drops them from both
 * dictionaries and calls Term. Term ends every sprite in both dictionaries and nulls the
 * dictionaries, after which the other methods can no longer be used.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PSM_Pygmy_Lib
{
	[CLSCompliant(true)]
    //Manages rendering order to dictate what Pyg_Sprites are occluded by others.
    //No, it doesn't actually manage a batch currently.
    //This could be removed, but it may be desirable to have this to more easily sort a batch before render
    public class Pyg_SpriteManager
    {
        private object mpoSpriteMgrMutex_MainList = null;
        private object mpoSpriteMgrMutex_DestroyList = null;

        //Store all of our sprites sorted for rendering, in addition the order value dictates which appear on top.
        private Dictionary<string, Pyg_TileSprite> mpMainDict;

        private Dictionary<string, Pyg_TileSprite> mpDestroyDict;

        public Pyg_SpriteManager()
        {
            mpoSpriteMgrMutex_MainList = new object();
            mpoSpriteMgrMutex_DestroyList = new object();

            //Begin construction of our sprite dictionary
            mpMainDict = new Dictionary<string, Pyg_TileSprite>();
            mpDestroyDict = new Dictionary<string, Pyg_TileSprite>();
        }

        //Adding a created Pyg_Sprite to the update/drawlist.
        public void Add(string spriteName, Pyg_TileSprite pSprite)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name, so each name can hold
            // only one sprite.
            mpMainDict.Add(spriteName, pSprite);
        }

        public bool IsSpriteCreated(string spriteName)
        {
            // A name mapped to null counts as not created, while GetTileSprite returns null both
            // for that case and for a missing name.
            bool bSpriteCreated = mpMainDict.ContainsKey(spriteName);

            if (bSpriteCreated && mpMainDict[spriteName] != null)
            {
                return true;
            }

            return false;
        }

        public Pyg_TileSprite GetTileSprite(string spriteName)
        {
            if (mpMainDict.ContainsKey(spriteName))
            {
                return mpMainDict[spriteName];
            }

            return null;
        }


        public void Init()
        {
        }

        /// <summary>
        /// Gives each sprite's batch a start quad in enumeration order so the ranges sit end to
        /// end; sprites with no quads keep their old start. PiP ranges follow after all main quads.
        /// Example: A has 3 quads, B 0 and C 5, so A starts at 0 and C at 3; with PiP counts A 2
        /// and C 1, A's PiP range starts at 8 and C's at 10.
        /// </summary>
        public void CalculateAllQuadStartIndices()
        {
            int iCurrentStartIndex = 0;
            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpMainDict)
            {
                int iSpriteQuadCount = keyValuePair.Value.mpBatch.GetQuadCount();
                //Can possibly account for quads not being inserted. Could be a contingency.
                if (iSpriteQuadCount != 0)
                {
                    keyValuePair.Value.mpBatch.SetPrimativeStartIndex(iCurrentStartIndex);
                }
                iCurrentStartIndex += iSpriteQuadCount;
            }

            {
                //DLC
                int iCurrentStartIndex_PiP = 0;
                foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpMainDict)
                {
                    int iSpriteQuadCount = keyValuePair.Value.mpBatch.GetQuadCount_PiP();
                    //Can possibly account for quads not being inserted. Could be a contingency.
                    if (iSpriteQuadCount != 0)
                    {
                        keyValuePair.Value.mpBatch.SetPrimativeStartIndex_PiP(iCurrentStartIndex + iCurrentStartIndex_PiP);
                    }
                    iCurrentStartIndex_PiP += iSpriteQuadCount;
                }

            }

        }

        /// <summary>
        /// Sprites marked for removal are still drawn until CleanUp runs.
        /// </summary>
        public void DrawAll()
        {
            //Draw Sprites with their occlusions pre-determined
            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpMainDict)
            {
                keyValuePair.Value.Draw();
            }
        }

        public void DrawPiPSprites()
        {
            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpMainDict)
            {
                keyValuePair.Value.Draw_PiP();
            }
        }

        /// <summary>
        /// A second call does nothing, because the main dictionary is null by then.
        /// </summary>
        public void Term()
        {
            if (mpMainDict != null)
            {
                foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpMainDict)
                {
                    keyValuePair.Value.Term();
                }

                mpMainDict.Clear();
                mpMainDict = null;

                foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpDestroyDict)
                {
                    keyValuePair.Value.Term();
                }

                mpDestroyDict.Clear();
                mpDestroyDict = null;
        }
        }

        /// <summary>
        /// Finds the sprite by reference with a linear scan and marks the first matching name; a
        /// sprite that is not in the main dictionary is ignored.
        /// </summary>
        public void RemoveSprite(Pyg_TileSprite pSprite)
        {
            bool bFoundSprite = false;
            string spriteKeyTargetForDestruction = "";
            Pyg_TileSprite tSpriteTargetForDestruction = null;

            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpMainDict)
            {
                if (keyValuePair.Value == pSprite)
                {
                    spriteKeyTargetForDestruction =keyValuePair.Key;
                    tSpriteTargetForDestruction = keyValuePair.Value;

                    bFoundSprite = true;
                    break;
                }
            }

            if (bFoundSprite)
            {
                mpDestroyDict[spriteKeyTargetForDestruction] = tSpriteTargetForDestruction;
            }
        }

        /// <summary>
        /// Marks by name; assigning through the indexer lets a name that is already marked be
        /// marked again without error.
        /// </summary>
        public void RemoveSprite(string strSpriteName)
        {
            bool bFoundSprite = false;
            string spriteKeyTargetForDestruction = "";
            Pyg_TileSprite tSpriteTargetForDestruction = null;

            if (mpMainDict.ContainsKey(strSpriteName))
            {
                spriteKeyTargetForDestruction = strSpriteName;
                tSpriteTargetForDestruction = mpMainDict[strSpriteName];
                bFoundSprite = true;
            }

            if (bFoundSprite)
            {
                mpDestroyDict[spriteKeyTargetForDestruction] = tSpriteTargetForDestruction;
            }
        }

        /// <summary>
        /// Marks every sprite in the main dictionary; none is actually removed until CleanUp.
        /// </summary>
        public void RemoveAll()
        {
            Dictionary<string, Pyg_TileSprite> originalDictCopy = new Dictionary<string, Pyg_TileSprite>();

            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpMainDict)
            {
                originalDictCopy.Add(keyValuePair.Key, keyValuePair.Value);
            }

            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in originalDictCopy)
            {
                mpDestroyDict[keyValuePair.Key] = keyValuePair.Value;
            }
        }




        /// <summary>
        /// Takes a snapshot of the marked entries first, because removing from a Dictionary while
        /// enumerating it throws. Each marked name is then removed from the main dictionary and its
        /// sprite terminated; removing a name that is absent does nothing.
        /// </summary>
        public void CleanUp()
        {
            Dictionary<string, Pyg_TileSprite> originalDictCopy = new Dictionary<string, Pyg_TileSprite>();

            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in mpDestroyDict)
            {
                originalDictCopy.Add(keyValuePair.Key, keyValuePair.Value);
            }

            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in originalDictCopy)
            {
                mpDestroyDict.Remove(keyValuePair.Key);
            }

            foreach (KeyValuePair<string, Pyg_TileSprite> keyValuePair in originalDictCopy)
            {
                mpMainDict.Remove(keyValuePair.Key);
                keyValuePair.Value.Term();
            }

            originalDictCopy.Clear();
        }
    }
}
