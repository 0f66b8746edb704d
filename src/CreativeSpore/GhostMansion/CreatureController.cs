namespace CreativeSpore.GhostMansion
{
    /// <summary>
    /// A creature of the mansion (a ghost). It is counted in Instances, where auto-aim and the
    /// minimap find it; its health and damage come from the other components on its object.
    /// </summary>
    public class CreatureController : ObjectCounter<CreatureController>
    {
    }
}
