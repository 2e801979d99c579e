/*
 * An episode's last-level details (UserProfile.AllEpisodeLastLevelDetails); nothing reads a member.
 */
using System;

[Serializable]
public class EpisodeLevels
{
}
