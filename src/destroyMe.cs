using UnityEngine;

public class destroyMe : MonoBehaviour {
    private float timer = 0f;

    public float deathtimer = 10;

    void Start () {
    }
	
	// Update is called once per frame
	void Update () {

        // Accumulates scaled time, so a timeScale of 0 also pauses the countdown.
        timer += Time.deltaTime;

        if (timer >= deathtimer)
        { Destroy(gameObject); }
    }
}
