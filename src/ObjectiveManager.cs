/*
 * Keeps a scene-wide list of objectives and switches which one is active. The first instance
 * access finds the manager in the scene and caches it, and registering adds an objective and hides
 * its root at once. Setting the active objective hides the current one, looks the new one up by
 * name and shows it, and its spawn point is then what GetCurrentSpawnLocation returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveManager : MonoBehaviour
{
    public List<Objective> objectives = new List<Objective>();
    static ObjectiveManager objectiveManager;
    public static ObjectiveManager instance
    {
        get
        {
            if (!objectiveManager)
            {
                objectiveManager = FindObjectOfType(typeof(ObjectiveManager)) as ObjectiveManager;
                if (!objectiveManager)
                {
                    Debug.LogError("There needs to be one active objectiveManager script on a GameObject in your scene.");
                }
            }
            return objectiveManager;
        }
    }

    public static void RegisterObjective(string objectiveName, GameObject objectiveRootObject, Transform objectiveSpawn)
    {
        Objective newObjective = new Objective();
        newObjective.name = objectiveName;
        newObjective.rootObject = objectiveRootObject;
        newObjective.spawnLocation = objectiveSpawn;

        instance.objectives.Add(newObjective);
        newObjective.Stop();
    }

    public static Transform GetCurrentSpawnLocation()
    {
        ObjectiveManager manager = ObjectiveManager.instance;
        if (manager.currentObjective != null)
        {
            return manager.currentObjective.spawnLocation;
        }
        else
        {
            return null;
        }
    }

    public static void UnRegisterObjective(string objectiveName)
    {
        ObjectiveManager manager = ObjectiveManager.instance;
        // Removes only the first match by name; an unknown name looks up null, and removing null
        // from a list with no null entries changes nothing.
        manager.objectives.Remove(manager.FindRegisteredObjective(objectiveName));
    }

    public static void SetActiveObjective(string objectiveName)
    {
        ObjectiveManager manager = ObjectiveManager.instance;
        manager.StopCurrentObjective();
        Objective objective = manager.FindRegisteredObjective(objectiveName);
        manager.StartObjective(objective);
        // An unknown name still becomes current, as null, so nothing stays shown and
        // GetCurrentSpawnLocation returns null.
        manager.currentObjective = objective;
    }

    public Objective FindRegisteredObjective(string searchName)
    {
        for (int i = 0; i < objectives.Count; i++)
        {
            // Duplicate names resolve to the first registered entry.
            if (objectives[i].name == searchName)
            {
                return objectives[i];
            }
        }

        return null;
    }

    Objective currentObjective;

    void StopCurrentObjective()
    {
        if (currentObjective != null)
        {
            currentObjective.Stop();
        }

    }

    void StartObjective(Objective objective)
    {
        if (objective != null)
        {
            objective.Run();
        }
    }
}
