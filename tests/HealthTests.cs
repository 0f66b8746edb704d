/*
 * Checks on a spawned ghost that a health change is clamped between zero and the maximum, that a
 * filter handler can rewrite the change before it applies, and that OnHealthModified reports the
 * new value.
 */
using UnityEngine;
using Xunit;

public class HealthTests
{
    [Fact]
    public void HealthIsClampedFilteredAndReported()
    {
        Harness.Start(1);
        var ghost = Harness.Spawn(Assets.Ghost, new Vector3(100, 100, 0));
        Harness.Frames(1);
        var health = ghost.GetComponent<HealthBehaviour>();
        float reported = -1;
        health.OnHealthModified += (source, prev, now) => reported = now;

        health.ApplyHealthModifier(-15);
        Assert.Equal(0, health.Health);
        Assert.Equal(0, reported);

        health.ApplyHealthModifier(5);
        Assert.Equal(2, health.Health);   // clamped to max health, the starting 2

        // The filter halves the -1 to -0.5, so health 2 becomes 1.5.
        health.OnHealthModifiedFilter += (object source, ref float value) => value /= 2;
        health.ApplyHealthModifier(-1);
        Assert.Equal(1.5f, health.Health);
        Assert.Equal(1.5f, reported);
    }
}
