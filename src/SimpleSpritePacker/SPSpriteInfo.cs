/*
 * Pairs a source asset with the sprite packed from it. The name comes from the target sprite
 * first, the size from the source first, and instances sort by name.
 */
using System;
using UnityEngine;

namespace SimpleSpritePacker
{
    [Serializable]
    public class SPSpriteInfo : IComparable<SPSpriteInfo>
    {
        public UnityEngine.Object source;
        public Sprite targetSprite;

        public string name
        {
            get
            {
                if (targetSprite != null) return targetSprite.name;
                if (source != null) return source.name;
                return string.Empty;
            }
        }

        public Vector2 sizeForComparison
        {
            get
            {
                if (source != null)
                {
                    // For a texture source, the size is its full pixel size. For a sprite source,
                    // it is the size of the sprite's rectangle.
                    if (source is Texture2D)
                    {
                        return new Vector2((source as Texture2D).width, (source as Texture2D).height);
                    }
                    
                    if (source is Sprite)
                    {
                        return (source as Sprite).rect.size;
                    }
                }
                else if (targetSprite != null)
                {
                    // The target sprite's size is used only when there is no source. A source that
                    // is neither a texture nor a sprite gives Vector2.zero.
                    return targetSprite.rect.size;
                }

                return Vector2.zero;
            }
        }
        
        public int CompareTo(SPSpriteInfo other)
        {
            // Uses the culture-sensitive string comparison, so infos with no source and no target
            // sprite (an empty name) sort first.
            return name.CompareTo(other.name);
        }
    }

   
}
