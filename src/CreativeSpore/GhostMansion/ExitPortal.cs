/*
 * A door whose teleport loads the level-complete scene instead.
 */
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    public class ExitPortal : TeleportingDoor
    {
        protected override void Teleport()
        {
            Application.LoadLevel("mansionLevelComplete");
        }
    }
}
