// Helpers for the scene builders: they make objects, NGUI widgets and placeholder art the way a
// Unity scene and its prefabs would hold them.
using System;
using UnityEngine;

namespace Host
{
	public static class Build
	{
		/// <summary>
		/// GUI is the one layer that Cam's world cameras skip and the only layer the race HUD
		/// camera draws. IgnoreRaycastLayer is Unity's built-in layer 2, so DefineLayers leaves it
		/// out.
		/// </summary>
		public const int FxLayer = 8, GuiLayer = 9, VehicleLayer = 17, IgnoreRaycastLayer = 2;

		/// <summary>The project's user layers, as its tag and layer settings name them.</summary>
		public static void DefineLayers()
		{
			LayerMask.DefineLayer("FX", FxLayer);
			LayerMask.DefineLayer("GUI", GuiLayer);
			LayerMask.DefineLayer("Vehicle", VehicleLayer);
		}

		public static GameObject Obj(string name, GameObject parent = null)
		{
			return Obj(name, parent, Vector3.zero);
		}

		/// <summary>
		/// A child takes its parent's layer only when it is made, so a parent's layer must be set
		/// before its children are created; later changes do not reach them. The position is set
		/// after parenting, so it is relative to the parent.
		/// </summary>
		public static GameObject Obj(string name, GameObject parent, Vector3 localPosition)
		{
			var go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
				go.layer = parent.layer;
			}
			go.transform.localPosition = localPosition;
			return go;
		}

		public static GameObject Hidden(GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		public static UILabel Label(GameObject parent, string name, string text)
		{
			var label = Obj(name, parent).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		/// <summary>
		/// With a null target the button is only a labelled object with no UIButtonMessage, so
		/// other code can attach its messages later.
		/// </summary>
		public static GameObject Button(GameObject parent, string name, string text, GameObject target, string function)
		{
			var go = Obj(name, parent);
			go.AddComponent<UILabel>().text = text;
			if (target != null) Message(go, target, function, UIButtonMessage.Trigger.OnClick);
			return go;
		}

		public static UIButtonMessage Message(GameObject button, GameObject target, string function, UIButtonMessage.Trigger trigger)
		{
			var message = button.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
			message.trigger = trigger;
			return message;
		}

		public static UISlider Slider(GameObject parent, string name, float value, GameObject receiver, string function)
		{
			var slider = Obj(name, parent).AddComponent<UISlider>();
			slider.sliderValue = value;
			slider.eventReceiver = receiver;
			slider.functionName = function;
			return slider;
		}

		public static UISprite Sprite(GameObject parent, string name)
		{
			return Obj(name, parent).AddComponent<UISprite>();
		}

		public static AudioClip Clip(string name, float length = 0.5f)
		{
			// Mono, 44100 Hz and not streamed. The sample count is truncated, so the default 0.5 s
			// gives 22050 samples.
			return AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
		}

		public static AudioSource Audio(GameObject go, AudioClip clip = null, bool loop = false)
		{
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.loop = loop;
			// A source makes no sound until something plays it.
			source.playOnAwake = false;
			return source;
		}

		public static Texture2D Texture(string name)
		{
			return new Texture2D(4, 4) { name = name };
		}

		public static Renderer Visual(GameObject go)
		{
			var renderer = go.AddComponent<Renderer>();
			renderer.sharedMaterial = new Material(go.name);
			return renderer;
		}

		public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
		{
			var box = go.AddComponent<BoxCollider>();
			box.size = size;
			box.isTrigger = trigger;
			return box;
		}

		public static ParticleEmitter Emitter(GameObject go)
		{
			var emitter = go.AddComponent<ParticleEmitter>();
			emitter.emit = false;
			emitter.minEmission = 5;
			emitter.maxEmission = 10;
			return emitter;
		}

		public static Camera Cam(string name, GameObject parent, bool main)
		{
			var go = Obj(name, parent);
			if (main) go.tag = "MainCamera";
			var cam = go.AddComponent<Camera>();
			// This clears only bit 9, so every layer except GUI is drawn. That is the complement
			// of the HUD camera's 1 << GuiLayer mask.
			cam.cullingMask = ~(1 << GuiLayer);
			return cam;
		}

		public static GameObject Prefab(GameObject go)
		{
			return Engine.MakePrefab(go);
		}

		/// <summary>
		/// Calls make in index order from 0; a count of 0 gives an empty array.
		/// </summary>
		public static T[] Many<T>(int count, Func<int, T> make)
		{
			var items = new T[count];
			for (int i = 0; i < count; i++) items[i] = make(i);
			return items;
		}
	}
}
