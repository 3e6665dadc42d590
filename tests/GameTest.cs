/*
 * Launches the game for each test in a new temp save folder with a fixed random seed, and drives
 * it through Host. Start clears the static fields of the game assembly and of the DeltaDNA
 * assembly, then loads the Menu scene and runs one frame. Run sends lines to Host and joins their
 * output. SavedFile reads the JSON the game wrote. Tests that change save files call Start again
 * so the launch reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start program does, in a save folder of its own, and drives it with the player's lines.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected static EnemyController Enemies => UnitySingleton<EnemyController>.Instance;
    protected static WaveController Waves => UnitySingleton<WaveController>.Instance;
    /// <summary>
    /// A new list on every call, so loops can damage or kill enemies while they enumerate it.
    /// </summary>
    protected static List<MovingEnemyObject> Alive => Enemies.AliveEnemies.Select(e => e.GetComponent<MovingEnemyObject>()).Where(e => !e.IsDead).ToList();
    protected static BaseObject Base(GameUtils.BaseID baseID) => UnitySingleton<BaseController>.Instance.Bases[baseID].GetComponent<BaseObject>();

    /// <summary>
    /// A GUID per test instance, so no test sees another test's saves.
    /// </summary>
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "radar-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(SaveFolder);
        // Both variables are set before Start, so they are in place when the game launches.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
        Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "7");
        Start();
    }

    /// <summary>
    /// A new start of the game: the process's static state as a fresh launch has it, then the first scene.
    /// </summary>
    protected void Start()
    {
        // Clears the statics of both assemblies, singletons included, so each start begins as a
        // fresh process.
        ResetStatics(typeof(DataController).Assembly);
        ResetStatics(typeof(DeltaDNA.DDNA).Assembly);
        Host.Start("Menu");
        // One frame after loading lets the first scene start before any line runs.
        Host.Frame();
    }

    protected string Run(params string[] lines)
    {
        return string.Concat(lines.Select(line => Host.Run(line)));
    }

    protected string SavedFile(string name)
    {
        string path = Path.Combine(SaveFolder, name);
        // Null when the game has not written the file.
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
    }

    private static void ResetStatics(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes())
        {
            // Skips types in UnityEngine namespaces, except Social, whose statics are cleared.
            if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine") && type != typeof(Social))
            {
                continue;
            }
            // Walks up the base types while they stay in the same assembly; DeclaredOnly lists
            // each class's own statics once.
            for (Type current = type; current != null && current.Assembly == assembly; current = current.BaseType)
            {
                // Open generic definitions are skipped, since their static fields cannot be set
                // without type arguments.
                if (current.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo field in current.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsLiteral)
                    {
                        // Value types get their default, for example 0 for an int; reference types
                        // get null. Readonly and const fields are left alone.
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
            }
        }
    }
}
