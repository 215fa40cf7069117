using UnityEngine;

class FPS : MonoBehaviour
{
	public float UpdateInterval = 0.5f;
	public GUIText DebugInfoObject;
	
	float accum   	= 0; // FPS accumulated over the interval
	int   frames 	= 0; // Frames drawn over the interval
	float timeleft; 	// Left time for current interval

	static FPS Instance;

	void Start()
	{
		Instance = this;
	    if(!GetComponent<GUIText>())
	    {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
	        enabled = false;
	        return;
	    }
	    timeleft = UpdateInterval;    

	    // Hides itself after setup, so nothing shows until the object is activated again.
	    gameObject.SetActive(false);
	}

	void Update() 
	{
	    timeleft -= Time2.RealtimeDelta;
	    // Averages per-frame rates rather than counting frames over time. For example, frames of
	    // 1/60 s and 1/20 s report (60 + 20) / 2 = 40.
	    accum   += 1.0f/Time2.RealtimeDelta;     
	       ++frames;
	    
			// Interval ended - update GUI text and start new interval
		// Check if frame rate has dropped below warning threshold
		if(timeleft <= 0.0) 
		{
		   var fps = accum/frames;

		   GetComponent<GUIText>().text = string.Format("{0:F2} FPS",fps);

		   // Red below 10, yellow below 30, green otherwise.
		   if (fps < 10)
		   	   GetComponent<GUIText>().material.color = Color.red;
		   	else if (fps < 30)
		   	   GetComponent<GUIText>().material.color = Color.yellow;
		   	else
		   	   GetComponent<GUIText>().material.color = Color.green;
		   
		   timeleft = UpdateInterval;
		   accum = 0.0f;
		   frames = 0;
		}
	}

	public static void DebugLog(string format, params object[] args)
	{
		// Appends without a newline to the most recently started instance, and is ignored when
		// there is none.
		if (Instance != null && Instance.DebugInfoObject) {
			Instance.DebugInfoObject.text += string.Format(format, args);
		}
	}
}
