// The city generator's demo scene (SciFiCityDemo): the generator with a placeholder prefab pair
// for every list it draws from, the demo controller with its camera, light, skyboxes and terrain,
// and the demo's turning and watching props.
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static void CityDemo()
		{
			// The kept LoadingScreen of the game looks for the loaded scene's "Screens".
			Obj("Screens");
			var rig = Obj("Camera Rig");
			var camera = Cam("Main Camera", rig, true);
			camera.transform.localPosition = new Vector3(7f, 1f, -7f);
			var light = Obj("Directional Light").AddComponent<Light>();
			var terrain = Obj("Terrain");
			terrain.AddComponent<Terrain>();

			var generator = Obj("City").AddComponent<RandomCityGenerator>();
			foreach (var list in typeof(RandomCityGenerator).GetFields())
			{
				if (list.FieldType != typeof(GameObject[])) continue;
				list.SetValue(generator, Many(2, i =>
				{
					var piece = Obj(list.Name.Replace("Prefabs", "") + (i + 1));
					Visual(piece);
					return Prefab(piece);
				}));
			}
			generator.CurrentSize = SizeTypes.Small;

			var demo = Obj("Demo").AddComponent<SciFiCityDemoController>();
			demo.MainCityGenerator = generator;
			demo.DemoCamera = camera;
			demo.DaySkyboxMaterial = new Material("DaySkybox");
			demo.NightSkyboxMaterial = new Material("NightSkybox");
			demo.SpaceSkyboxMaterial = new Material("SpaceSkybox");
			demo.MainSceneLight = light;
			demo.TerrainGO = terrain;
			demo.ShowCycleDayNightButton = true;
			demo.ShowChangeCityColorButton = true;
			demo.ShowRandomizeButton = true;
			demo.ShowChangeCitySizeButton = true;
			demo.ShowChangeDemoModeButton = true;
			demo.ShowChangeLayoutGridSizeButton = true;
			demo.ShowChangeCityWidthButton = true;
			demo.ShowChangeCityHeightButton = true;

			Obj("Antenna", null, new Vector3(0f, 10f, 0f)).AddComponent<SciFiCity_RotationScript>();
			var watcher = Obj("Watcher", null, new Vector3(5f, 3f, 5f)).AddComponent<SciFiCity_LookAt>();
			watcher.LookAtTransform = camera.transform;
		}
	}
}
