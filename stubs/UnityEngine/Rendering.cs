// Stand-in for the Unity engine: cameras, physics, renderers, textures and audio.
// Nothing is drawn or played; the values the scripts set are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        // The world camera; the start sets it.
        public static Camera main;
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        private float aspect => (float)Screen.width / Screen.height;
        private float halfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2f) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2f);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = halfHeight(local.z);
            return new Vector3(0.5f + local.x / (2f * h * aspect), 0.5f + local.y / (2f * h), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            float h = halfHeight(viewport.z);
            Vector3 local = new Vector3((viewport.x - 0.5f) * 2f * h * aspect, (viewport.y - 0.5f) * 2f * h, viewport.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            Vector3 through = ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, 1f));
            if (orthographic)
                return new Ray(through - transform.rotation * new Vector3(0, 0, 1), transform.rotation * new Vector3(0, 0, 1));
            return new Ray(transform.position, through - transform.position);
        }
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        // The nearest sphere collider in the scene that the ray meets.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject go in Scene.objects)
            {
                // Only sphere colliders are tested here; Unity's Physics.Raycast also hits box,
                // capsule, mesh and other collider types.
                SphereCollider sphere = go.GetComponent<SphereCollider>();
                if (sphere == null)
                    continue;
                Vector3 toCentre = go.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float missSquared = Vector3.Dot(toCentre, toCentre) - along * along;
                if (along < 0 || missSquared > sphere.radius * sphere.radius || along >= best)
                    continue;
                best = along;
                hit.collider = sphere;
                // The distance stored is how far along the ray the point nearest the sphere's
                // centre lies, not the distance to the point where the ray enters the surface,
                // which is what Unity reports.
                hit.distance = along;
            }
            return hit.collider != null;
        }
    }

    public class Material
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetTexture(string propertyName, Texture texture)
        {
            textures[propertyName] = texture;
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();

        internal override void Added()
        {
            material = new Material();
        }
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;

        internal override void Added()
        {
            base.Added();
            positions = (Vector3[])positions.Clone();
        }

        public void SetVertexCount(int count)
        {
            Array.Resize(ref positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored and the texture holds no pixels, unlike Unity, which
        /// creates a texture of that size.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Debug.Log("(sound) " + (clip == null ? "none" : clip.name));
        }
    }
}
