// Stand-in for the Unity engine (not rebuilt here): the camera's rays and raycasts against sphere colliders.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float fieldOfView = 60;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float pixelX = rect.x * Screen.width, pixelY = rect.y * Screen.height;
            float pixelWidth = rect.width * Screen.width, pixelHeight = rect.height * Screen.height;
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            float x = ((pos.x - pixelX) / pixelWidth * 2 - 1) * tan * pixelWidth / pixelHeight;
            float y = ((pos.y - pixelY) / pixelHeight * 2 - 1) * tan;
            // The ray starts at the camera's position here, while Unity starts it on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>
        /// Every collider but a SphereCollider gives no hit in this stub, unlike Unity, which casts
        /// against each collider's own shape.
        /// </summary>
        internal virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            Vector3 scale = transform.lossyScale, offset = ray.origin - transform.TransformPoint(center);
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            float b = Vector3.Dot(offset, ray.direction), c = Vector3.Dot(offset, offset) - r * r, disc = b * b - c;
            if (disc < 0) return false;
            // A ray starting inside the sphere hits its far side here, while Unity reports no hit
            // on a collider that holds the ray's origin.
            float root = (float)Math.Sqrt(disc), distance = -b - root >= 0 ? -b - root : -b + root;
            if (distance < 0 || distance > maxDistance) return false;
            hit = new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance, collider = this };
            return true;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                if (collider.Raycast(ray, out var hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }
}
