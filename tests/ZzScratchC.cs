using System.Linq;
using CreativeSpore.GhostMansion;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzScratchC
{
    readonly ITestOutputHelper o; public ZzScratchC(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Tele()
    {
        Harness.Start(1, 3);
        Harness.Frames(1);
        var player = Object.FindObjectOfType<PlayerBehaviour>();
        var doors = Object.FindObjectsOfType<TeleportingDoor>();
        foreach (var d in doors) o.WriteLine(d.name + " " + d.transform.position + " parent " + (d.transform.parent ? d.transform.parent.name : "-") + " scale " + d.transform.lossyScale + " active " + d.isActiveAndEnabled);
        player.Mana = 10;
        player.transform.position = doors[0].transform.position;
        for (int i = 0; i < 40; ++i) { Harness.Frames(5); o.WriteLine(player.transform.position + " mana " + player.Mana); }
        foreach (var l in Debug.Logs.TakeLast(10)) o.WriteLine(l);
    }
}
