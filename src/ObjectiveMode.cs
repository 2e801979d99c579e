/*
 * A level's objective; its name goes into LevelData.ObjectiveType.
 */
public enum ObjectiveMode
{
    HitObjectPhysics,
    GingerBreadMan,
    HitObjectSimple,
    SimpleCake,
    ColoredCake,
    Boss
}
