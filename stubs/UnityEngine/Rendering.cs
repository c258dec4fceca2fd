// Plain stand-in for the Unity engine: rendering as state only (materials, meshes, renderers, the
// skybox), the camera's perspective projection onto a fixed screen, and sphere raycasts. Nothing is
// drawn. Not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string propertyName, Color color)
        {
            colors[propertyName] = color;
        }
    }

    public class Mesh : Object
    {
    }

    public class Renderer : Component
    {
        Material assigned;
        bool instanced;

        public bool enabled { get; set; } = true;

        /// <summary> The first read makes this renderer's own copy of the assigned material. </summary>
        public Material material
        {
            get
            {
                if (!instanced && assigned != null)
                {
                    assigned = new Material(assigned);
                    instanced = true;
                }
                return assigned;
            }
            set
            {
                assigned = value;
                instanced = false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 here; Unity reports the size of the actual window or
        /// display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    /// <summary> A perspective camera looking along its forward axis, 60 degrees high. </summary>
    public class Camera : Behaviour
    {
        const float fieldOfView = 60;

        public static Camera main
        {
            // The tag is ignored, so the first active, enabled camera in the host's list is
            // returned, while Unity picks an enabled camera tagged MainCamera.
            get { return Host.FindAll<Camera>().Find(camera => camera.isActiveAndEnabled); }
        }

        float PixelsPerUnitAtDepthOne
        {
            get { return Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2); }
        }

        /// <summary> Screen pixels from the bottom left, and z the depth in front of the camera. </summary>
        public Vector3 WorldToScreenPoint(Vector3 worldPosition)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (worldPosition - transform.position);
            float scale = PixelsPerUnitAtDepthOne / local.z;
            return new Vector3(Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, local.z);
        }

        public Ray ScreenPointToRay(Vector3 screenPosition)
        {
            var local = new Vector3((screenPosition.x - Screen.width / 2f) / PixelsPerUnitAtDepthOne,
                (screenPosition.y - Screen.height / 2f) / PixelsPerUnitAtDepthOne, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public static class Physics
    {
        /// <summary> The nearest enabled sphere collider of an active object that the ray enters. </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (SphereCollider sphere in Host.FindAll<SphereCollider>())
            {
                if (!sphere.enabled || !sphere.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Vector3 toCentre = sphere.transform.position - ray.origin;
                float along = toCentre.x * ray.direction.x + toCentre.y * ray.direction.y + toCentre.z * ray.direction.z;
                float apartSquared = toCentre.x * toCentre.x + toCentre.y * toCentre.y + toCentre.z * toCentre.z - along * along;
                float radiusSquared = sphere.radius * sphere.radius;
                if (apartSquared > radiusSquared)
                {
                    continue;
                }
                float distance = along - (float)Math.Sqrt(radiusSquared - apartSquared);
                // A ray that starts inside a sphere hits its far side here; Unity's Raycast does
                // not detect colliders that contain the ray's origin.
                if (distance < 0)
                {
                    distance = along + (float)Math.Sqrt(radiusSquared - apartSquared);
                }
                if (distance >= 0 && distance < hitInfo.distance)
                {
                    hitInfo.collider = sphere;
                    hitInfo.distance = distance;
                }
            }
            return hitInfo.collider != null;
        }
    }
}
