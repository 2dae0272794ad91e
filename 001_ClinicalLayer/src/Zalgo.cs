/*
 * A hidden gesture repeatedly starts a coroutine whose effects escalate with each call: a looping
 * clip and a line renderer, then live microphone playback, then random props spun and recolored
 * with camera shake. Update and the coroutine both add frame time to a shared timer, and each loop
 * ends once it passes 30 seconds.
 */
using UnityEngine;
using System.Collections;

public class Zalgo : MonoBehaviour {
	public AudioClip clibb;
	int wrongs;
	AudioClip migg;
	float gonedFor;
	
    void Update() {
        // Escape must go down in the same frame as a five-finger touch or while Insert and F12 are
        // held.
        if ((Input.touchCount == 5 && Input.touches[4].phase == TouchPhase.Began) || (Input.GetKey(KeyCode.Insert) && Input.GetKey(KeyCode.F12))) if (Input.GetKeyDown(KeyCode.Escape)) StartCoroutine(SendUpdatedUserData());
        // Pitch follows device tilt, e.g. acceleration.y = 0.1 gives 0.2 + 0.3 = 0.5.
        if (GetComponent<AudioSource>()) GetComponent<AudioSource>().pitch = .2f + Input.acceleration.y * 3;
        if (soorstyy) soorstyy.pitch = GetComponent<AudioSource>().pitch;
		if (wrongs > 0) gonedFor+=Time.deltaTime;
	}
	
	int sambbles = 256;
	float[] smbls=new float[256];
	AudioSource soorstyy;
	
	public IEnumerator SendUpdatedUserData()
   {
       print("Attempting to send settings to server");
        wrongs++;
		// Loops a 600-second buffer at 44100 Hz from the default device.
		if (!Microphone.IsRecording("")) migg = Microphone.Start("",true, 600, 44100);
		if (GetComponent<LineRenderer>() == null) gameObject.AddComponent<LineRenderer>();
		LineRenderer lr = gameObject.GetComponent<LineRenderer>();
		// Only the first call adds the looping source and sizes the line to 256 points.
		if (wrongs < 2) {
        	gameObject.AddComponent<AudioSource>();
        	GetComponent<AudioSource>().clip = clibb;
        	GetComponent<AudioSource>().loop = true;
        	GetComponent<AudioSource>().volume = .1f;
        	GetComponent<AudioSource>().Play();
        	lr.useWorldSpace = false;
        	lr.SetVertexCount(sambbles);
        	lr.SetWidth(.05f, .05f);
		}
		if (wrongs == 2) {
			soorstyy = new GameObject().AddComponent<AudioSource>();
			soorstyy.clip = migg;
			soorstyy.Play();
		}
		// From the third call on, playback seeks to 0.2 seconds behind the shared timer.
		if (wrongs > 2) {
			soorstyy.time = gonedFor-.2f;
		}
		float timmr =0;
		while (true) {
			gonedFor+=Time.deltaTime;
			timmr+=Time.deltaTime;
			//HALLUCINATING!!
			if (wrongs > 2 && timmr > .5f) {
				timmr = 0;
				//ping a random prop
				GameObject gugg = GameObject.FindObjectsOfType<GameObject>()[Random.Range(0, GameObject.FindObjectsOfType<GameObject>().Length)];
				iTween.ColorTo(gugg, new Color(Random.value,Random.value,Random.value), .35f);
				gugg.SetActive(true);
				gugg.AddComponent<Rigidbody2D>();
				gugg.AddComponent<BoxCollider2D>();
				gugg.GetComponent<Rigidbody2D>().AddTorque((Random.value-.5f)*700);
				iTween.ShakePosition(Camera.main.gameObject, Vector3.one*.1f, 5);
			}
			if (wrongs > 1) {
				if (wrongs < 3) timmr = 0;
				smbls=AudioListener.GetSpectrumData(sambbles, 1, FFTWindow.BlackmanHarris);
				for (int i=0; i<sambbles; i++)
				{
					// sambbles/64 is integer division (4), so x runs from -2.88 at i=0 to about
					// 2.86 at i=255.
					lr.SetPosition(i, new Vector3(((float)(i-(sambbles/2)))*.09f/(sambbles/64),smbls[i]*10, -5));
					// Any bin louder than 0.6 reloads the current scene.
					if (smbls[i]>.6f) Application.LoadLevel(Application.loadedLevel);
				}
			}
			yield return new WaitForSeconds(.0035f);
			if (gonedFor > 30) break;
		yield return null;
		}
   }
}
