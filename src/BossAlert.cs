/*
 * Slides two banners along an animation curve over ScrollTime seconds, with the bottom banner
 * sampled in reverse, and shows the boss name. Once the time is up, it destroys only this
 * component, not its GameObject.
 */
using UnityEngine;

public class BossAlert : MonoBehaviour 
{
	public GameObject TopBanner;
	public GameObject BottomBanner;
	public TextMesh BossNameTextMesh;

    public string BossName;
    public int ScrollTime;
    public AnimationCurve BannerPosition;

    private float timeElapsed; 
	// Use this for initialization
	void Start () 
	{
        timeElapsed = 0f;
        BossNameTextMesh.text = BossName;
	}
	
	// Update is called once per frame
	void Update () 
	{
		timeElapsed += Time.deltaTime;
		
		TopBanner.transform.localPosition = new Vector3(BannerPosition.Evaluate(timeElapsed/ScrollTime), 3f, -0.5f);
		BottomBanner.transform.localPosition = new Vector3(BannerPosition.Evaluate(1f - timeElapsed/ScrollTime), -5f, -0.5f);
	
		if (timeElapsed > ScrollTime)
			Destroy(this);
	}
}
