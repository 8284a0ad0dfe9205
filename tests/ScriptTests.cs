/*
 * Tests single scripts on objects built by hand in an empty scene: the camera follow, the flash
 * and colour-correction effects, the shot line and the scene changer. Each test creates its
 * objects, steps the player loop a few frames and checks the results; private state is read by
 * reflection when the script does not expose it. The constructor clears the scene before each
 * test, so objects from one test do not reach the next.
 */
using System.Linq;
using System.Reflection;
using Assets;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Small scripts on their objects, as a scene holds them: the Cinemachine camera follow, the flash and the image
/// effect, the shot's line, and the scene change when a flyer walks into a scene changer.
/// </summary>
public class ScriptTests : GameFixture
{
    /// <summary>Starts from an empty scene: what earlier tests left running goes.</summary>
    public ScriptTests()
    {
        // The "Empty" builder does nothing, so loading it leaves a scene with no objects; a
        // builder is added by each constructor, and FindIndex below takes the first one that
        // matches.
        SceneManager.Builders.Add(new System.Collections.Generic.KeyValuePair<string, System.Action>("Empty", () => { }));
        SceneManager.LoadScene("Empty");
        // One frame lets the scene change finish, so the test starts with nothing from earlier
        // tests still loaded.
        PlayerLoopRunner.RunFrame();
    }

    [Fact]
    public void MoveCamera2FollowsTheCarThroughTheTransposerAndMovesTheBackgrounds()
    {
        GameStatus.Instance.CurrentLevelIndex = 1;
        var car = new GameObject("Car");
        var followCam = new GameObject("FollowCam");
        var virtualCamera = followCam.AddComponent<CinemachineVirtualCamera>();
        virtualCamera.Follow = car.transform;
        var body = new GameObject("Body");
        body.transform.SetParent(followCam.transform);
        body.AddComponent<CinemachineTransposer>();
        var mainCamera = new GameObject("Main Camera");
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CinemachineBrain>();
        mainCamera.transform.position = new Vector3(0, 0, -10);
        var back = new GameObject("BackgroundBack");
        back.AddComponent<MeshRenderer>();
        back.transform.position = new Vector3(0, 0, 30);
        var front = new GameObject("BackgroundFront");
        front.AddComponent<MeshRenderer>();
        front.transform.position = new Vector3(0, 0, 20);
        var follow = mainCamera.AddComponent<MoveCamera2>();
        follow.BackgroundBack = back;
        follow.BackgroundFront = front;
        // One frame lets the scripts start before the car is handed to the follow script.
        PlayerLoopRunner.RunFrame();

        follow.SetCar(car.transform);
        car.transform.position = new Vector3(200, 3, 0);
        GameStatus.Instance.CurrentSpeed = 100;
        PlayerLoopRunner.RunFrames(3);

        // currentCameraPosition is private, so it is read by reflection; the offsets below are
        // given in terms of it.
        float distance = (float)typeof(MoveCamera2).GetField("currentCameraPosition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(follow);
        Assert.InRange(distance, -15f, 5f);
        Assert.Equal(new Vector3(16 + distance, 4, 2), body.GetComponent<CinemachineTransposer>().m_FollowOffset);
        // The follow camera sits at the car plus the follow offset: x 200 + 16 + distance, y 3 +
        // 4, z 0 + 2.
        Assert.Equal(new Vector3(216 + distance, 7, 2), followCam.transform.position);
        Assert.Equal(followCam.transform.position, mainCamera.transform.position);
        // Both backgrounds take the car's x, while each keeps its own height and depth.
        Assert.Equal(new Vector3(200, 4, 30), back.transform.position);
        Assert.Equal(new Vector3(200, -3, 20), front.transform.position);
        // The texture offsets scroll with the car's x at different rates: for x 200, the back
        // moves 0.4 and the front 2.0, five times as far.
        Assert.Equal(new Vector2(0.4f, 0), back.GetComponent<Renderer>().material.mainTextureOffset);
        Assert.Equal(new Vector2(2f, 0), front.GetComponent<Renderer>().material.mainTextureOffset);

        // The pull-back eases toward the speed's distance (100 / 20 = 5).
        Time.timeScale = 5;
        // Sixty frames at scale 5 give the ease enough game time to settle within 4.5 to 5.
        PlayerLoopRunner.RunFrames(60);
        Time.timeScale = 1;
        float later = (float)typeof(MoveCamera2).GetField("currentCameraPosition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(follow);
        Assert.InRange(later, 4.5f, 5f);
        Assert.Equal(216 + later, followCam.transform.position.x, 3);
    }

    [Fact]
    public void TheFlashGrowsFadesAndGoesAndTheColourCorrectionRampsEveryFrame()
    {
        var flash = new GameObject("Flash");
        Light light = flash.AddComponent<Light>();
        flash.AddComponent<Flash>();
        var sizes = new System.Collections.Generic.List<float>();
        // Unity's == null turns true once the flash object has been destroyed, so the loop stops
        // when the flash is gone, after at most 12 frames.
        for (int i = 0; i < 12 && flash != null; i++)
        {
            PlayerLoopRunner.RunFrame();
            if (flash != null)
            {
                sizes.Add(flash.transform.localScale.x);
                // In every frame the light's intensity follows the size, at a tenth of the scale.
                Assert.Equal(flash.transform.localScale.x * 0.1f, light.intensity, 4);
            }
        }
        Assert.True(flash == null);
        Assert.Equal(0.6f, sizes.Max(), 4);
        Assert.Equal(0f, sizes[0]);
        // The sizes start at 0, peak at 0.6 after the first frame and fall again before the flash
        // is destroyed.
        Assert.True(sizes.IndexOf(sizes.Max()) > 0 && sizes[sizes.Count - 1] < sizes.Max());

        var camera = new GameObject("EffectCamera");
        camera.AddComponent<Camera>();
        var effect = camera.AddComponent<ColorCorrectionEffect>();
        effect.textureRamp = new Texture { name = "Ramp" };
        PlayerLoopRunner.RunFrame();
        // The material is a non-public property of ImageEffectBase, so reflection reads the one
        // the effect built in its first frame.
        var material = (Material)typeof(ImageEffectBase).GetProperty("material", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(effect);
        Assert.Same(effect.textureRamp, material.GetTexture("_RampTex"));
    }

    [Fact]
    public void AShotLineGrowsAlongItsTurnedParentsAim()
    {
        var gun = new GameObject("Gun");
        // Turning the gun 90 degrees about y turns its forward axis into world x, so a line that
        // grows along the gun's aim ends at a positive x with z near 0.
        gun.transform.rotation = Quaternion.Euler(0, 90, 0);
        var shot = new GameObject("Shot");
        shot.transform.SetParent(gun.transform, false);
        LineRenderer line = shot.AddComponent<LineRenderer>();
        shot.AddComponent<ShotParticle_Scale>();
        PlayerLoopRunner.RunFrames(3);
        Vector3 end = line.GetPosition(1);
        Assert.True(end.x > 0.1f && Mathf.Abs(end.z) < 0.001f, end.ToString());
        // DestroyImmediate removes the gun and its shot at once, so no objects are left for later
        // tests.
        Object.DestroyImmediate(gun);
    }

    [Fact]
    public void AFlyerWalkingIntoASceneChangerLoadsItsScene()
    {
        // The door is tagged SceneChanger and stands 3 units ahead on z, with a 4 by 4 by 1 box in
        // the player's path.
        var door = new GameObject("Door") { tag = "SceneChanger" };
        door.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
        door.transform.position = new Vector3(0, 0, 3);
        door.AddComponent<JumpScene>().scene_index = SceneManager.Builders.FindIndex(b => b.Key == "Empty");
        var player = new GameObject("Player");
        player.AddComponent<FPSFlyerMouse>().speed = 6;
        player.AddComponent<SceneMaster>();
        string loaded = null;
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded = scene.name;
        SceneManager.sceneLoaded += onLoaded;
        try
        {
            // With no key held the flyer stays at the origin, so nothing loads during these
            // frames.
            PlayerLoopRunner.RunFrames(5);
            Assert.Null(loaded);
            Assert.Equal(Vector3.zero, player.transform.position);

            PlayerLoopRunner.HoldKey(KeyCode.UpArrow);
            RunUntil(() => loaded != null, 5);
            Assert.Equal("Empty", loaded);
            // The player is gone because loading the scene removed the old scene's objects.
            Assert.True(player == null);
        }
        finally
        {
            // The key is released and the handler removed even if an assert fails, so held input
            // and the scene listener do not reach later tests.
            PlayerLoopRunner.ReleaseKey(KeyCode.UpArrow);
            SceneManager.sceneLoaded -= onLoaded;
        }
    }
}
