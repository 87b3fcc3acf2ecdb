/*
 * Moves a wall upward at Speed units per second while Active, and returns it to its Awake position
 * on reset. StartWall also moves it ahead by the time since the given start, so a late-starting
 * client lines up: with Speed 5 and 0.4 s of delay it starts 2 units up.
 */
using UnityEngine;

namespace pelberia
{
    public class KillWall : MonoBehaviour
    {
        public float Speed = 5;
        public bool Active;
        private Vector3 startPos;
        private void Awake()
        {
            startPos = transform.position;
        }

        // Update is called once per frame
        void Update()
        {
            // The wall rises only while its z position is at least 0.
            if(Active == true && transform.position.z >= 0)
            {
                transform.Translate(Vector3.up * Speed * Time.deltaTime, Space.World);
            }
        }

        public void ResetWall()
        {
            Active = false;
            transform.position = startPos;
        }

        public void StartWall(float st)
        {
            transform.position = startPos;
            Active = true;
            float t = Online.Things.CurrentTime - st;
            // A start time ahead of the local clock gives no offset instead of moving the wall
            // down.
            if(t < 0)t = 0;
            transform.position += Vector3.up * Speed * t;
        }
    }
}
