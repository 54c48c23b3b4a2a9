/*
 * Tests scene helpers: camera switching and look-at rigs, ghost recording and replay, alpha fading
 * and renderer hiding by distance to the player, drifting terrain pieces and a turning sun, and
 * the rope, gun and object-lifetime scripts. Most tests build their objects inside
 * EngineHost.Build, step frames, and compare positions with Near, which is imported from
 * FlightTests. The assertions show a frame step of 0.02 s, so 50 frames make one second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static FlightTests;

public class SceneryTests : EngineTest
{
    [Fact]
    public void CamerasSwitchFollowTheDroneAndReturnToThirdPersonOnCrashAndRespawn()
    {
        LoadGame();
        Camera third = GameObject.Find("Cam3rdPerson").GetComponent<Camera>();
        Camera first = GameObject.Find("Cam1stPerson").GetComponent<Camera>();
        GameObject drone = GameObject.Find("Drone");
        // The watcher sits 10 units behind the drone and should end up facing it.
        Transform watcher = Add<AutoLookAt>(Make("Watcher"), a => a.LookAtTarget = drone.transform).transform;
        watcher.position = new Vector3(0f, 1f, -10f);
        GameObject rig = Make("Follow");
        GameObject ahead = Make("Ahead");
        GameObject lens = Make("Lens");
        Add<PredictionalRotationAndLookAt>(rig, p =>
        {
            p.lookAtPredicitonObject = Make("Aim");
            p.predictionObject = ahead;
            p.myCamera = lens;
        });
        drone.GetComponent<Rigidbody>().velocity = new Vector3(10f, 0f, 0f);
        EngineHost.Press("FPCamera");
        Frames(1);
        // The first-person camera switches on together with its AudioListener, and the
        // third-person camera switches off.
        Assert.Equal((false, true, true), (third.enabled, first.enabled, first.GetComponent<AudioListener>().enabled));
        Near(new Vector3(1.5f, 1f, 0f), ahead.transform.position);
        // The lens faces the predicted point at (1.5, 1, 0), ahead of the drone along its +x
        // velocity.
        Near(new Vector3(1.5f, 1f, 0f).normalized, lens.transform.forward);
        Assert.True(rig.transform.forward.x > 0f);
        Near((drone.transform.position - watcher.position).normalized, watcher.forward);

        // A respawn returns to third person.
        EngineHost.Press("Respawn");
        Frames(1);
        Assert.Equal((true, false), (third.enabled, first.enabled));
        EngineHost.Press("NextCamera");
        Frames(1);
        Assert.Equal((false, true), (third.enabled, first.enabled));
        // After the respawn the drone is looked up again by the Player tag rather than reusing the
        // old reference.
        drone = GameObject.FindGameObjectWithTag("Player");
        drone.GetComponent<Rigidbody>().velocity = new Vector3(20f, 0f, 0f);
        // Hitting the ground at speed 20 while in first person switches back to the third-person
        // camera.
        EngineHost.Touch(drone, GameObject.Find("Ground"));
        Frames(1);
        Assert.Equal((true, false), (third.enabled, first.enabled));
    }

    [Fact]
    public void CameraCyclingWrapsBothWaysAndAMissingTagKeepsTheLastCameraOnAlone()
    {
        LoadGame();
        Camera third = GameObject.Find("Cam3rdPerson").GetComponent<Camera>();
        Camera first = GameObject.Find("Cam1stPerson").GetComponent<Camera>();
        EngineHost.Press("NextCamera");
        Frames(1);
        EngineHost.Press("NextCamera");
        Frames(1);
        // With two cameras, two Next presses wrap from third person back to third person, and
        // Previous wraps to first person.
        Assert.Equal((true, false), (third.enabled, first.enabled));
        EngineHost.Press("PreviousCamera");
        Frames(1);
        Assert.Equal((false, true), (third.enabled, first.enabled));
        // "CamTop" has no matching camera. Stepping onto it leaves the last active camera on by
        // itself instead of turning every camera off.
        GameObject.Find("CamRig").GetComponent<MainCameraSwaper>().cameraTags.Add("CamTop");
        EngineHost.Press("NextCamera");
        Frames(1);
        Assert.Equal((false, true), (third.enabled, first.enabled));
        EngineHost.Press("_3rdPCamera");
        Frames(1);
        Assert.Equal((true, false), (third.enabled, first.enabled));
        // Previous from third person wraps onto the missing tag, so third person stays on.
        EngineHost.Press("PreviousCamera");
        Frames(1);
        Assert.Equal((true, false), (third.enabled, first.enabled));
        EngineHost.Press("FPCamera");
        Frames(1);
        // Only the active camera's AudioListener is enabled.
        Assert.Equal((false, false, true, true), (third.enabled, third.GetComponent<AudioListener>().enabled, first.enabled, first.GetComponent<AudioListener>().enabled));
    }

    [Fact]
    public void GhostReplaysTheSavedRunAndARunOverTheCapIsNotSaved()
    {
        PositionRecorder recorder = null;
        EngineHost.Build(() =>
        {
            GameObject ghost = Make("Ghost");
            Add<GhostPlayer>(ghost);
            EngineHost.MarkPrefab(ghost);
            GameObject drone = Make("Drone");
            // The drone moves along +x at 1 unit per second, so each frame adds 0.02 along x.
            Add<Rigidbody>(drone, r => r.velocity = new Vector3(1f, 0f, 0f));
            recorder = Add<PositionRecorder>(drone, p =>
            {
                p.ghost = ghost;
                // A cap of 0.1 s allows five frames. The four-frame run fits, and the ten-frame
                // run that follows goes over.
                p.maxRecordTimeInS = 0.1f;
            });
        });
        Frames(1);
        recorder.StartRecording();
        Frames(4);
        recorder.StopRecording(true);
        recorder.StartRecording();
        Frames(10);
        // The run that went over the cap only logs this warning and is not saved, so the ghost
        // replays the first run.
        Assert.Contains("Warning: Aufzeichnungsdauer überschritten!", log);
        recorder.StartGhost();
        Frames(1);
        recorder.StartGhost();
        Frames(2);
        // Starting the ghost twice still leaves exactly one Ghost-tagged object.
        GameObject replay = Assert.Single(GameObject.FindGameObjectsWithTag("Ghost"));
        Near(new Vector3(0.04f, 0f, 0f), replay.transform.position);
        Frames(5);
        // The ghost moves only 0.04 in these five frames, where the drone's speed would cover 0.1,
        // so the replay stops with the saved run.
        Near(new Vector3(0.08f, 0f, 0f), replay.transform.position);

        recorder.StartRecording();
        recorder.StartGhost();
        Frames(3);
        recorder.StartGhost();
        // Ghosts started while a new recording is running still include one near the start of a
        // saved run, at x = 0.02.
        Assert.Contains(GameObject.FindGameObjectsWithTag("Ghost"), g => (g.transform.position - new Vector3(0.02f, 0f, 0f)).magnitude < 1e-3f);
    }

    [Fact]
    public void SignsFadeWithDistanceAndNearbyMeshesHide()
    {
        GameObject player = null;
        Renderer sign = null;
        Renderer invertedSign = null;
        Renderer tree = null;
        EngineHost.Build(() =>
        {
            player = Make("Drone", "Player");
            sign = Add<Renderer>(Make("Sign"));
            sign.transform.position = new Vector3(0f, 0f, 55f);
            Add<AlphaByDistance>(sign.gameObject, a => a.minAlpha = 51f);
            invertedSign = Add<Renderer>(Make("Sign2"));
            invertedSign.transform.position = new Vector3(0f, 0f, -20f);
            Add<AlphaByDistance>(invertedSign.gameObject, a => a.invert = true);
            tree = Add<Renderer>(Make("Tree"));
            tree.transform.position = new Vector3(0f, 0f, 30f);
            Add<DisableMeshRenderByDistance>(tree.gameObject);
        });
        Frames(1);
        // 51 + 204 / 90 * 45 = 153 of 255, and inverted 10 units past minDistance: 1 - 10 / 90
        Assert.Equal(0.6f, sign.material.color.a, 3);
        Assert.Equal(1f - 10f / 90f, invertedSign.material.color.a, 3);
        // The tree is 30 units from the player and is hidden.
        Assert.False(tree.enabled);
        player.transform.position = new Vector3(0f, 0f, -50f);
        Frames(1);
        Assert.Equal(0.6f, sign.material.color.a, 3);
        // At 80 units from the player the tree's renderer is switched back on.
        Assert.True(tree.enabled);
    }

    [Fact]
    public void TerrainCameraAndCloudsDriftAndTheSunTurns()
    {
        Transform cam = null;
        Transform clouds = null;
        Transform sun = null;
        EngineHost.Build(() =>
        {
            cam = Add<ModularTerrainCameraControl>(Make("TerrainCam"), c =>
            {
                c.cameraMoveSpeed_x = 1f;
                c.cameraMoveSpeed_y = 2f;
                c.cameraMoveSpeed_z = 3f;
            }).transform;
            cam.rotation = Quaternion.Euler(0f, 90f, 0f);
            clouds = Add<ModularTerrainCloudsControl>(Make("Clouds"), c =>
            {
                c.cloudsMoveSpeed_x = 2f;
                c.cloudsMoveSpeed_z = -1f;
            }).transform;
            sun = Add<ModularTerrainSunControl>(Make("Sun"), s => s.sunRotationSpeed_y = 9f).transform;
        });
        Frames(50);
        // Fifty frames make one second. The camera is turned 90° about y, so its speeds are
        // applied along its own axes: local z 3 becomes world x 3, local x 1 becomes world z -1,
        // and y stays 2.
        Near(new Vector3(3f, 2f, -1f), cam.position);
        // The clouds move along world axes, 2 on x and -1 on z.
        Near(new Vector3(2f, 0f, -1f), clouds.position);
        // At 9° per second the sun has turned 9° about y after one second.
        Near(Quaternion.Euler(0f, 9f, 0f) * Vector3.forward, sun.forward);
    }

    [Fact]
    public void RopeFollowsItsPointsGunFiresAndObjectsExpireOrOutliveTheScene()
    {
        GameObject end = null;
        LineRenderer line = null;
        Transform muzzle = null;
        // Scene 3 is registered empty so the scene load below leaves only what survives a load.
        EngineHost.RegisterScene(3, () => { });
        EngineHost.Build(() =>
        {
            GameObject start = Make("Start");
            end = Make("End");
            GameObject rope = Make("Rope");
            line = Add<LineRenderer>(rope);
            Add<LineRendererRope>(rope, r =>
            {
                r.ropePoints = new List<GameObject> { start, end };
                r.lineRenderer = line;
            });
            Add<DestroyByTime>(Make("Spark"), d => d.TimeToLife = 0.1f);
            Add<DontDestroyOnLoad>(Make("Keeper"));
            GameObject shot = Make("Shot");
            EngineHost.MarkPrefab(shot);
            muzzle = Make("Muzzle").transform;
            muzzle.position = new Vector3(2f, 1f, 0f);
            Add<ShootScript>(Make("Gun"), s =>
            {
                s.shotPrefab = shot;
                s.shotSpawnLocation = muzzle;
            });
        });
        Frames(1);
        end.transform.position = new Vector3(1f, -3f, 0f);
        EngineHost.Press("Mouse0");
        Frames(1);
        // The rope's line positions follow the moved end point within the same frame.
        Near(end.transform.position, line.GetPosition(1));
        // Mouse0 spawns a shot at the muzzle's position.
        Near(muzzle.position, GameObject.Find("Shot(Clone)").transform.position);
        Assert.NotNull(GameObject.Find("Spark"));
        Frames(10);
        // The Spark lives 0.1 s. It still exists after one frame and is gone after ten more (0.2
        // s).
        Assert.Null(GameObject.Find("Spark"));
        SceneManager.LoadScene(3);
        // Loading a scene keeps the Keeper object and destroys the ordinary Rope object.
        Assert.NotNull(GameObject.Find("Keeper"));
        Assert.Null(GameObject.Find("Rope"));
    }
}
