using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The scripts keep singletons and static events, so one scene runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Builds a fresh scene, destroying the last, and drives it through the console start. </summary>
public abstract class SceneTest
{
    protected readonly SceneBuilder scene;
    protected readonly Program program;
    readonly StringWriter output = new StringWriter();

    protected SceneTest()
    {
        Console.SetError(TextWriter.Null);
        scene = SceneBuilder.Build();
        program = new Program(scene, output);
    }

    protected Handler Handler => scene.handler;

    /// <summary> Runs typed commands and returns what they printed. </summary>
    protected string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands)
        {
            program.Run(command);
        }
        return output.ToString();
    }

    /// <summary> Seeks with the slider and lets the skip run to its end. </summary>
    protected string Seek(int frame)
    {
        var printed = new StringBuilder(Run("seek " + frame));
        while (Handler.skipping)
        {
            printed.Append(Run("wait 0.1"));
        }
        return printed.ToString();
    }

    protected static T Unit<T>(string name) where T : Component
    {
        return Host.FindAll<T>().Find(unit => unit.name == name);
    }

    protected static int Count(ObjectType type)
    {
        return Host.FindAll<Object>().FindAll(unit => unit.GetObjectType() == type).Count;
    }

    /// <summary> Every unit's position, state, task, stocks and visibility. </summary>
    protected static string Snapshot()
    {
        var snapshot = new StringBuilder();
        foreach (Object unit in Host.FindAll<Object>())
        {
            ObjectStats stats = unit.ObjectStats;
            snapshot.AppendLine(unit.name + " " + unit.transform.position + " " + stats.behaviourState + " " + stats.currentTask + " "
                + stats.currency + " " + stats.resource + " " + stats.product + " " + stats.turnsBeforeResupplyRemaining
                + " " + unit.GetComponent<MeshRenderer>().enabled);
        }
        return snapshot.ToString();
    }
}
