/*
 * ScriptableObject asset listing avatar sprites, each keyed by an integer id for lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserAvatar : ScriptableObject
{
	public List<AvatarImages> lst_avatarImages = new List<AvatarImages>();
}

[Serializable]
public class AvatarImages
{
	public int avatarId;

	public Sprite avatarImage;
}
