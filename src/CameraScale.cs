/*
 * Scales an orthographic camera to the screen's aspect ratio and adds a timed positional shake.
 * Start stores the inspector size once. Update reapplies the scale whenever the width or height
 * changes, and it jitters the camera while a shake amount is set, until a coroutine clears that
 * amount.
 */
using UnityEngine;
using System.Collections;

public class CameraScale : MonoBehaviour {

	private float fShakeAmount;
	private int mWidth;
	private int mHeight;
	private float  mOriginalOrthographicSize;

	// Use this for initialization
	void Start ()
	{
		mOriginalOrthographicSize = GetComponent<Camera>().orthographicSize;
		UpdateCameraSize();
		QualitySettings.vSyncCount = 2;
		Application.targetFrameRate = 30;
	}

	public void ShakeCamera(float shakeAmount, float duration)
	{
		fShakeAmount = shakeAmount;
		StartCoroutine(CRWaitForShakeDone(duration));
	}

	IEnumerator CRWaitForShakeDone(float duration)
	{
		yield return new WaitForSeconds(duration);
		fShakeAmount = 0.0f;
		transform.position = Vector3.zero;
		yield break;
	}

	// Update is called once per frame
	void Update () {
		if (fShakeAmount>0)
		{
            Vector3 v = Random.insideUnitSphere * fShakeAmount;
            v.z = 0;
			transform.position = v;
		}
		if (mWidth != Screen.width || mHeight != Screen.height)
		{
			UpdateCameraSize();
		}
	}

	void UpdateCameraSize()
	{
		// The size is the original size divided by (0.75 × width/height). With an original size of
		// 5 at 1024×768, the divisor is 1 and the size stays 5. At 1920×1080 the divisor is 1.33
		// and the size becomes 3.75.
		GetComponent<Camera>().orthographicSize = mOriginalOrthographicSize / (0.75f * Screen.width / Screen.height);
		mWidth = Screen.width;
		mHeight = Screen.height;
	}

}
