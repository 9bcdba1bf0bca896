using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class TmpClone
{
    readonly ITestOutputHelper o; public TmpClone(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Run()
    {
        using var s = new Scene();
        s.Load("GoodEnding");
        var prefab = Build.Prefab<HealthBar>("P");
        var holder = new GameObject("Holder");
        var a = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity, holder.transform);
        o.WriteLine("parent " + a.transform.parent.name + " holder children " + holder.transform.childCount + " active " + a.gameObject.activeInHierarchy);
        var b = Object.Instantiate(prefab, holder.transform);
        o.WriteLine("parent " + b.transform.parent.name);
    }
}
