/*
 * A serializable record of one pending sprite change, either an add or a remove, with the asset
 * involved and its sprite info.
 */
using System;
using UnityEngine;

namespace SimpleSpritePacker
{
    [Serializable]
    public class SPAction
    {
        public enum ActionType
        {
            Sprite_Add,
            Sprite_Remove,
        }

        public ActionType actionType;
        public UnityEngine.Object resource;
        public SPSpriteInfo spriteInfo;
    }
}
