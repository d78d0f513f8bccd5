/*
 * A Bullet subclass that shows a beam for LifeTime seconds. Start fixes both ends of the beam,
 * spawns the line, the start effect and an optional hit effect, and calls the inherited DealDamage
 * at once. Update then redraws and scrolls the line each frame. Once the timer passes LifeTime, it
 * destroys the beam, the start effect and its own object.
 */
using UnityEngine;

namespace Stickman.Game
{
	public class BeamBullet : Bullet
		
	{
		public GameObject BeamLineRendererPrefab;
		public GameObject BeamStartPrefab;
		public GameObject OnHitFXPrefab;

		public float TextureLengthScale = 3;
		public float TextureScrollSpeed = 8;
		public float LifeTime = 1f;


		GameObject mBeam;
		GameObject mBeamStart;
		GameObject mOnHitFX;


		LineRenderer mLineRenderer;

		Vector3 mBeamStartPos;
		Vector3 mBeamTargetPos;
		float mTimer;
		// Use this for initialization
		void Start ()
		{

			mBeamStartPos = transform.position;

			// The end point sits 1 to 2 units above the inherited mTargetPos. The next line pins
			// its z to the start's z.
			mBeamTargetPos = mTargetPos + new Vector3(0,Random.Range(1.0f, 2f),-0.1f);
			mBeamTargetPos.z = mBeamStartPos.z;

			mBeam = Instantiate(BeamLineRendererPrefab, mBeamStartPos, Quaternion.identity);

			mBeamStart = Instantiate(BeamStartPrefab, mBeamStartPos, Quaternion.identity);

			if (OnHitFXPrefab!=null)
			{
				mOnHitFX = Instantiate(OnHitFXPrefab, mBeamTargetPos + new Vector3(0,0,-0.2f), Quaternion.identity);
			}
			
			mLineRenderer = mBeam.GetComponent<LineRenderer>();
			mTimer = 0;
            DealDamage();
		}
		
		// Update is called once per frame
		void Update ()
		{
			if (mTimer>=LifeTime)
			{
				Destroy(mBeam);
				Destroy(mBeamStart);
				Destroy(gameObject);
			}
			else
			{
				mTimer += Time.deltaTime;
				mLineRenderer.positionCount = 2;
				mLineRenderer.SetPosition(0, mBeamStartPos);
				mLineRenderer.SetPosition(1, mBeamTargetPos);
				mBeamStart.transform.LookAt(mBeamTargetPos);
				
				float distance = Vector3.Distance(mBeamStartPos, mBeamTargetPos);
				// The texture repeats once per TextureLengthScale units, so a 6-unit beam with a
				// scale of 3 tiles twice. The offset keeps decreasing each frame, which scrolls
				// the texture.
				mLineRenderer.sharedMaterial.mainTextureScale = new Vector2(distance/TextureLengthScale, 1);
				mLineRenderer.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * TextureScrollSpeed,0);
			}
			
		}
	}
}
