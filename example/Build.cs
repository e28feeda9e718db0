/*
 * Creates Unity objects from code: plain objects, UI objects with a RectTransform, text, images,
 * buttons, sprite renderers, particle systems and a camera. Go and Ui both hand the new object to
 * place, so every position is local to the given parent, and the other builders chain on those two
 * and return the component they add. Add and Inactive are extension methods that return something
 * usable, so several calls chain in one expression. Set writes an instance field through
 * reflection, non-public ones included.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Shorthands for building what a scene file would hold. UI objects are placed in screen pixels
    /// (the canvas covers the screen); world objects in world units. Missing art is a blank
    /// placeholder sprite named after what it stands for.
    /// </summary>
    public static class Build
    {
        public static GameObject Go(string a_name, Transform a_parent = null, float a_x = 0, float a_y = 0)
        {
            GameObject go = new GameObject(a_name);
            place(go, a_parent, a_x, a_y);
            return go;
        }

        public static GameObject Ui(string a_name, Transform a_parent, float a_x = 0, float a_y = 0, float a_width = 100, float a_height = 100)
        {
            // Passing RectTransform to the constructor gives the object a RectTransform from the
            // start, which the cast below relies on; sizeDelta takes the width and height in
            // pixels.
            GameObject go = new GameObject(a_name, typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(a_width, a_height);
            place(go, a_parent, a_x, a_y);
            return go;
        }

        /// <summary>
        /// Parents first and then sets the local position, so the coordinates are read relative to
        /// the parent; with no parent the local position is the world position. Depth is always 0.
        /// </summary>
        private static void place(GameObject a_go, Transform a_parent, float a_x, float a_y)
        {
            if (a_parent != null)
            {
                // False keeps the local values as they are instead of adjusting them to hold the
                // old world position.
                a_go.transform.SetParent(a_parent, false);
            }
            a_go.transform.localPosition = new Vector3(a_x, a_y, 0);
        }

        public static T Add<T>(this GameObject a_go) where T : Component
        {
            return a_go.AddComponent<T>();
        }

        public static GameObject Inactive(this GameObject a_go)
        {
            a_go.SetActive(false);
            return a_go;
        }

        public static TextMeshProUGUI Text(string a_name, Transform a_parent, string a_text = "", float a_x = 0, float a_y = 0)
        {
            TextMeshProUGUI text = Ui(a_name, a_parent, a_x, a_y, 300, 60).Add<TextMeshProUGUI>();
            text.text = a_text;
            return text;
        }

        public static Image Image(string a_name, Transform a_parent, Sprite a_sprite = null, float a_x = 0, float a_y = 0, float a_size = 100)
        {
            Image image = Ui(a_name, a_parent, a_x, a_y, a_size, a_size).Add<Image>();
            image.sprite = a_sprite;
            return image;
        }

        /// <summary>A button with its label as its first child.</summary>
        public static Button Button(string a_name, Transform a_parent, string a_label, UnityAction a_onClick, float a_x = 0, float a_y = 0)
        {
            // The label is the button's first child because it is made right after the button; a
            // null action adds no listener, for callers that wire the click later.
            Button button = Ui(a_name, a_parent, a_x, a_y, 200, 80).Add<Button>();
            Text("Label", button.transform, a_label);
            if (a_onClick != null)
            {
                button.onClick.AddListener(a_onClick);
            }
            return button;
        }

        public static Sprite Placeholder(string a_name, float a_width = 100, float a_height = 100)
        {
            // The texture and the sprite both carry the name; the sprite spans the whole texture
            // with its pivot in the middle.
            Sprite sprite = Sprite.Create(new Texture2D((int)a_width, (int)a_height) { name = a_name }, new Rect(0, 0, a_width, a_height), new Vector2(0.5f, 0.5f));
            sprite.name = a_name;
            return sprite;
        }

        public static SpriteRenderer SpriteObject(string a_name, Transform a_parent, float a_x = 0, float a_y = 0)
        {
            // Each sprite object gets its own 100-pixel sprite from Placeholder, named after the
            // object.
            SpriteRenderer renderer = Go(a_name, a_parent, a_x, a_y).Add<SpriteRenderer>();
            renderer.sprite = Placeholder(a_name);
            return renderer;
        }

        public static ParticleSystem Particles(string a_name, Transform a_parent)
        {
            return Go(a_name, a_parent).Add<ParticleSystem>();
        }

        public static Camera Camera(float a_orthographicSize, float a_x = 0, float a_y = 0)
        {
            Camera camera = Go("Main Camera", null, a_x, a_y).Add<Camera>();
            // Go leaves depth at 0; this moves the camera to depth -10, away from the plane where
            // Go puts every object.
            camera.transform.position = new Vector3(a_x, a_y, -10);
            camera.orthographicSize = a_orthographicSize;
            return camera;
        }

        /// <summary>Fills a field that the scene would assign, private or not.</summary>
        public static void Set(object a_target, string a_field, object a_value)
        {
            // Looks up instance fields on the runtime type, public or not; a missing name throws
            // instead of doing nothing, so a misspelled field shows as soon as the scene is built.
            FieldInfo field = a_target.GetType().GetField(a_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null)
            {
                throw new ArgumentException(a_target.GetType().Name + " has no field " + a_field);
            }
            field.SetValue(a_target, a_value);
        }
    }
}
