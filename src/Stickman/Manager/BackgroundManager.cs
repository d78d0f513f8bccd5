/*
 * Keeps one map background instance in the scene. ChangeBackground instantiates a new prefab only
 * when the resource path differs from the last one, destroying the previous instance, and on every
 * call picks a colour variant by index. DropItemZ is 0.5 below the z of the map's first child
 * Collider2D.
 */
using UnityEngine;
using AFramework;

namespace Stickman.Manager
{
    public class BackgroundManager : AFramework.SingletonMono<BackgroundManager>
    {
        public float DropItemZ
        {
            get
            {
                return mCollisionZ;
            }
        }
        private MapColorChange mMapObject = null;
        private float mCollisionZ = 0;

        private string mLastData = string.Empty;

        public void ChangeBackground(string dataPath, int index)
        {
            if (mLastData != dataPath)
            {
                mLastData = dataPath;
                if (mMapObject != null)
                    DestroyObject(mMapObject.gameObject);

                var curObject = ResourceManager.Load<GameObject>(dataPath);
                mMapObject = Instantiate(curObject).GetComponent<MapColorChange>();
                mCollisionZ = mMapObject.GetComponentInChildren<Collider2D>().transform.position.z - 0.5f;
            }

            // The index wraps over SpriteData: index 7 with 3 entries selects variant 1.
            mMapObject.ChangeColor(index % mMapObject.SpriteData.Length);
        }
    }
}
