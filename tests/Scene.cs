// Test helper: a fresh engine with the host's settings and a temporary data folder; scenes load
// through the host's own builders and are driven through the host's commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Scene : IDisposable
{
    public readonly string DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public readonly StringWriter Output = new StringWriter();
    public readonly Commands Commands;

    public Scene()
    {
        Engine.Reset();
        DG.Tweening.DOTween.Clear();
        UnityEngine.Random.Seed(1);
        SceneManagerStatic.newGame = false;
        SceneManagerStatic.sceneToLoad = null;
        SceneManagerStatic.slotToLoad = 0;
        SceneManagerStatic.saveSlotsDays = new System.Collections.Generic.List<int> { 0, 0, 0, 0, 0 };
        SceneManagerStatic.musicVolume = SceneManagerStatic.fxVolume = 0.7f;
        Engine.log = Output.WriteLine;
        Program.Setup(DataFolder);
        Commands = new Commands(Output);
    }

    // Loads a scene the way the game does, then runs its first frame (Start).
    public Scene Load(string name)
    {
        Engine.LoadScene(name);
        Engine.Step();
        Commands.Frame();
        return this;
    }

    public string ActiveScene => Engine.activeScene;

    public T Get<T>() where T : Component
    {
        return Engine.objects.Where(o => !o.destroyed && !Engine.IsPrefab(o)).SelectMany(o => o.components).OfType<T>().FirstOrDefault(c => !c.destroyed);
    }

    public T[] All<T>() where T : Component
    {
        return Engine.objects.Where(o => !o.destroyed && !Engine.IsPrefab(o)).SelectMany(o => o.components).OfType<T>().Where(c => !c.destroyed).ToArray();
    }

    public void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Run(line);
    }

    public void Wait(float seconds) => Commands.Wait(seconds);

    // Fails the test when a script threw during the frames it ran.
    public void NoExceptions()
    {
        Assert.True(Engine.exceptions.Count == 0, string.Join("\n", Engine.exceptions));
    }

    public void Dispose()
    {
        Engine.log = System.Console.WriteLine;
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }
}
