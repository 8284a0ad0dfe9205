/*
 * Drives splash effects and water drag for a Player-tagged rigidbody inside this trigger box.
 * Start creates four stopped splash and four stopped spray particle systems as children. Entering
 * starts them and records the water surface height. Staying keeps each pair under a wheel hub and
 * sets drag from the body's depth. Leaving for the last time stops them and restores the drag seen
 * on first entry.
 */
using UnityEngine;
using Assets;

public class WaterSplash : MonoBehaviour
{
    GameObject splashParticles;
    GameObject[] splashParticlesInstances;

    GameObject splashSprayParticles;
    GameObject[] splashSprayParticlesInstances;

    GameObject[] associatedWheels;

    float waterEnterPosition = 0.0f;
    int enterCount = 0;
    float originalDrag = 0.01f;
    float waterDepth = 0.0f;
    BoxCollider boxCollider;

    // Use this for initialization
    void Start()
    {
        boxCollider = GetComponent<BoxCollider>();

        // Prefabs are loaded by name from a Resources folder, and index i in both arrays belongs
        // to wheel i.
        splashParticles = Resources.Load("SplashParticles") as GameObject;
        splashSprayParticles = Resources.Load("SplashSprayParticles") as GameObject;

        splashParticlesInstances = new GameObject[4];
        splashSprayParticlesInstances = new GameObject[4];

        for (int i = 0; i < 4; i++)
        {
            //handle splash particles
            splashParticlesInstances[i] = Instantiate(splashParticles, this.transform) as GameObject;
            splashParticlesInstances[i].GetComponent<ParticleSystem>().Stop();

            //handle spray particles
            splashSprayParticlesInstances[i] = Instantiate(splashSprayParticles, this.transform) as GameObject;
            splashSprayParticlesInstances[i].GetComponent<ParticleSystem>().Stop();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.attachedRigidbody == null ||
            !collider.attachedRigidbody.gameObject.CompareTag("Player"))
            return;

        // Hubs are found by name only on the first Player entry, in the order front right, rear
        // right, front left, rear left. The drag present at that moment becomes the value restored
        // on exit.
        if (associatedWheels == null)
        {
            associatedWheels = new GameObject[4];
            associatedWheels[0] = GameObject.Find("WheelHubFrontRight");
            associatedWheels[1] = GameObject.Find("WheelHubRearRight");
            associatedWheels[2] = GameObject.Find("WheelHubFrontLeft");
            associatedWheels[3] = GameObject.Find("WheelHubRearLeft");

            originalDrag = collider.attachedRigidbody.drag;
        }

        for (int i = 0; i < 4; i++)
        {
            splashParticlesInstances[i].GetComponent<ParticleSystem>().Play();
            splashSprayParticlesInstances[i].GetComponent<ParticleSystem>().Play();
        }

        // Takes the box's top face as the surface height by adding local center and size to the
        // world position, which assumes no scale or rotation.
        waterEnterPosition = this.transform.position.y + boxCollider.center.y + (boxCollider.size.y / 2);
        enterCount++;
    }

    void OnTriggerStay(Collider collider)
    {
        // Once the game is over, each step only stops the particles; drag is left as it was.
        if (GameStatus.Instance.IsGameOver)
        {
            for (int i = 0; i < 4; i++)
            {
                splashParticlesInstances[i].GetComponent<ParticleSystem>().Stop();
                splashSprayParticlesInstances[i].GetComponent<ParticleSystem>().Stop();
            }

            return;
        }


        if (collider.attachedRigidbody == null ||
        !collider.attachedRigidbody.gameObject.CompareTag("Player"))
            return;

        for (int i = 0; i < 4; i++)
        {
            Vector3 nextPosition = new Vector3(associatedWheels[i].transform.position.x, waterEnterPosition, associatedWheels[i].transform.position.z);

            splashParticlesInstances[i].transform.position = nextPosition;

            ParticleSystem.MainModule particleSystemMain = splashParticlesInstances[i].GetComponent<ParticleSystem>().main;

            // Splash alpha is speed divided by 300, reaching 0.1 at speed 30. Above 30 it is held
            // at 0.1 and the spray plays; otherwise the spray stops.
            if (GameStatus.Instance.CurrentSpeed > 30)
            {
                particleSystemMain.startColor = new Color(1.0f, 1.0f, 1.0f, 0.1f);

                if (!splashSprayParticlesInstances[i].GetComponent<ParticleSystem>().isPlaying)
                {
                    splashSprayParticlesInstances[i].GetComponent<ParticleSystem>().Play();
                }
            }
            else
            {
                particleSystemMain.startColor = new Color(1.0f, 1.0f, 1.0f, GameStatus.Instance.CurrentSpeed / 300f);

                splashSprayParticlesInstances[i].GetComponent<ParticleSystem>().Stop();
            }            

            splashSprayParticlesInstances[i].transform.position = nextPosition;
        }

        //slow down car
        waterDepth = waterEnterPosition - collider.attachedRigidbody.position.y;

        // Example: with the surface at 1.0, a body at 0.4 is 0.6 deep and gets drag 2, while 0.3
        // deep gives drag 1. At 0.2 or less the drag is 0, not the original value.
        if (waterDepth > 0.5) //too deep, maybe drown, completely stop power
        {
            collider.attachedRigidbody.drag = 2f;
        }
        else if (waterDepth > 0.2)
        {
            collider.attachedRigidbody.drag = 1.0f;
        }
        else
        {
            //little water, ignore.
            collider.attachedRigidbody.drag = 0.0f;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.attachedRigidbody == null ||
            !collider.attachedRigidbody.gameObject.CompareTag("Player"))
            return;

        enterCount--;

        // Effects and drag reset only after every Player collider that entered has left.
        if (enterCount == 0)
        {
            for (int i = 0; i < 4; i++)
            {
                splashParticlesInstances[i].GetComponent<ParticleSystem>().Stop();
                splashSprayParticlesInstances[i].GetComponent<ParticleSystem>().Stop();
            }

            //reset drag
            collider.attachedRigidbody.drag = originalDrag;
        }
    }
}
