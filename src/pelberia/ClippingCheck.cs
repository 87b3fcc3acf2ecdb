/*
 * Scales a proposed movement vector by half when a box overlap finds a collider belonging to a
 * different car (3D) or lander (2D). Callers get back a damped adjustment to apply.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace pelberia
{
    public class ClippingCheck : MonoBehaviour
    {
        public LayerMask layer;
        public Lander MyLander;
        public Racecar MyCar;
        public Vector3 BoxCenter;
        public Vector3 HalfSize;
        private void Start()
        {
            
        }
        /// <summary>
        /// The box sits at pos offset by BoxCenter rotated by rot, with HalfSize extents. Any hit
        /// whose parent Racecar is not MyCar sets the factor to 0.5, and several hits still give
        /// 0.5, not 0.25. For example, adjust (2,0,0) becomes (1,0,0).
        /// </summary>
        public Vector3 AdjustCheck(Vector3 pos, Vector3 adjust, Quaternion rot)
        {
            float mulit = 1f;

            Vector3 realCenter = pos + rot * BoxCenter;
            
            Vector3 halfExtents = HalfSize;

            Collider[] Hit = Physics.OverlapBox(realCenter, halfExtents, rot, layer);
            foreach (Collider col in Hit)
            {
                if(col.GetComponentInParent<Racecar>() != MyCar)
                {
                    // Each foreign hit's object name is written to the local chat.
                    Online.Things.LocalChat(col.gameObject.name);
                    mulit = 0.5f;
                }
            }
            if(mulit < 0)mulit = 0;
            adjust *= mulit;

            return adjust;
    
        }

        /// <summary>
        /// Uses a fixed 1.1 by 1.1 box rotated by angel degrees and the same halving rule against
        /// MyLander; the Vector2 result drops the z part of adjust.
        /// </summary>
        public Vector2 AdjustCheck2D(Vector2 pos, Vector3 adjust, float angel)
        {
            float mulit = 1f;
            Vector2 Box = new Vector2(1.1f, 1.1f);

            Collider2D[] Hit = Physics2D.OverlapBoxAll(pos, Box, angel, layer);
            foreach (Collider2D col in Hit)
            {
                if(col.GetComponentInParent<Lander>() != MyLander)
                {
                    mulit = 0.5f;
                }
            }
            if(mulit < 0)mulit = 0;
            adjust *= mulit;
            Vector2 poy = adjust;
            return poy;
        }
    }
}
