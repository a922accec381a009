/*
 * Restarts the attached particle system on a countdown, with a random first delay of one to two
 * seconds.
 */
using UnityEngine;

public class TestVFX : MonoBehaviour
{
    private float fTimer;

    void Start()
    {
        fTimer = Random.Range(1.0f, 2.0f);
    }
    
    //Restarts the particle system every 2 seconds
    void Update()
    {
        fTimer -= Time.deltaTime;
        if(0 > fTimer)
        {
            // The timer is set to 2 rather than adding 2, so any time past zero is dropped.
            fTimer = 2;
            particleSystem.Stop();
            particleSystem.Play();
        }
    }
}
