using KGFUtils.Settings;
using UnityEngine;

public class SciFiCityDemoController : MonoBehaviour 
{
    public RandomCityGenerator MainCityGenerator;                   // Reference to City Generator script
    public DemoModeTypes CurrentDemoMode = DemoModeTypes.GroundCityMode;    // Sample Gound or Space Environment
    public bool ShowGUI = false;                                            // True = Display GUI Elements
    public bool ShowCycleDayNightButton = false;                            // True = Display Cycle Day/Night Button
    public bool ShowChangeCityColorButton = false;                          // True = Display Cycle City Color Button  
    public bool ShowRandomizeButton = false;                                // True = Display Randomize City Layout Button
    public bool ShowCityLayoutString = false;                               // True = Display City Layout String
    public bool ShowChangeCityWidthButton = false;                          // True = Display Cycle City Width Button
    public bool ShowChangeCityHeightButton = false;                         // True = Display Cycle City Height Button
    public bool ShowChangeCitySizeButton = false;                           // True = Display Cycle City Scale Button
    public bool ShowChangeDemoModeButton = false;                           // True = Display Change Mode Button
    public bool ShowChangeLayoutGridSizeButton = false;                     // True = Display Change Layout Grid Size Button

    // Camera position reference variables
    public Camera DemoCamera;                                       // Reference to main scene Camera
    public Material DaySkyboxMaterial;                              // Reference to daytime skybox material
    public Material NightSkyboxMaterial;                            // Reference to nighttime skybox material
    public Light MainSceneLight;                                    // Reference to scene Directional Light
    public GameObject TerrainGO;                                    // Reference to terrain object

    // Space Mode References
	public Material SpaceSkyboxMaterial;							// Reference to the Space Skybox Material
														
    public GUIStyle demoGUIStyle;									// Reference to the demo style
														
    // mesh size cameras
    private Vector3 smallCamPosition = new Vector3(7f, 1f, -7f);
    private Vector3 mediumCamPosition = new Vector3(10f, 2f, -10f);
    private Vector3 largeCamPosition = new Vector3(13f, 3f, -13f);

	public bool IsDaytime = true;									// True = Day Mode, False = Night Mode
															
	public float NightLightIntensity = 0.2f;						// Directional Light intensity for night mode
	public Color NightLightColor = Color.blue;						// Directional Light color for night mode

	public float DayLightIntensity = 1.0f;							// Directional Light intensity for day mode
	public Color DayLightColor = Color.yellow;						// Directional Light color for day mode

    // Space Light variables
    public float SpaceLightIntensity = 1.0f;						// Directional Light intensity for space mode
	public Color SpaceLightColor = Color.yellow;					// Directional Light color for space mode

    public string packageNameLabel = "Mega Sci-Fi City Package ";
    public string versionLabel = " v1.5";
    public string packageCreatorLabel = "Created by, Sample Works";

    // Update rear Camera position based on scale parameter
    private void UpdateCameraPosition(SizeTypes currentSizeType)
    {
        // Update demo camera position
        if (DemoCamera != null)
        {
            if(currentSizeType == SizeTypes.Small)
            {
                DemoCamera.transform.localPosition = smallCamPosition;
            }
            else if(currentSizeType == SizeTypes.Medium)
            {
                DemoCamera.transform.localPosition = mediumCamPosition;
            }
            else if(currentSizeType == SizeTypes.Large)
            {
                DemoCamera.transform.localPosition = largeCamPosition;
            }
        }
    }

    // Update lighting information based on day/night preference
    private void CycleDayNight(bool isDaytime)
    {
        // Day/Night Cycling works only in Ground Mode
        if (CurrentDemoMode == DemoModeTypes.GroundCityMode)
        {
            IsDaytime = isDaytime;
            
            if (IsDaytime)
            {
                // Setup for Daytime
                if (DaySkyboxMaterial != null)
                {
                    RenderSettings.skybox = DaySkyboxMaterial;
                }
                if (MainSceneLight != null)
                {
                    MainSceneLight.intensity = DayLightIntensity;
                    MainSceneLight.color = DayLightColor;
                }
            }
            else
            {
                // Setup for Nightime 
                if (NightSkyboxMaterial != null)
                {
                    RenderSettings.skybox = NightSkyboxMaterial;
                }
                if (MainSceneLight != null)
                {
                    MainSceneLight.intensity = NightLightIntensity;
                    MainSceneLight.color = NightLightColor;
                }
            }
        }
    }

    // Enable City Mode
    private void ChangeToGround()
    {
        // Re-activate terrain and day/night cycle
        CycleDayNight(true);
        if (TerrainGO != null)
        {
            if (TerrainGO.activeSelf == false)
            {
                TerrainGO.SetActive(true);
            }
        }
    }

    // City Space City Mode
    private void ChangeToSpace()
    {
        // Change skybox
        if (SpaceSkyboxMaterial != null)
        {
            RenderSettings.skybox = SpaceSkyboxMaterial;
        }
        
        // Change light settings
        if (MainSceneLight != null)
        {
            MainSceneLight.intensity = SpaceLightIntensity;
            MainSceneLight.color = SpaceLightColor;
        }

        // Disable terrain
        if (TerrainGO != null)
        {
            if (TerrainGO.activeSelf == true)
            {
                TerrainGO.SetActive(false);
            }
        }
    }

    // Initialize demo
    private void Start()
    {
        // Start demo in Day Mode
        CycleDayNight(true);
    }

    // Respond to input
    private void HandleInput()
    {
        // Handle GUI visibility
        if (Input.GetKeyUp(KeyCode.F1))
        {
            ShowGUI = !ShowGUI;
        }
    }

    // Display overlay UI elements
    void OnGUI()
    {
        if (ShowGUI == true)
        {
            // Display Package Name, Version, and Creator
            GUI.Label(new Rect(10f, 10f, 250f, 50f), packageNameLabel + versionLabel + "\n" + packageCreatorLabel, demoGUIStyle);

            // Display City Layout String
            if (ShowCityLayoutString == true)
            {
                GUI.Label(new Rect(10f, 10f, 400f, 400f), MainCityGenerator.CityLayoutString);
            }

            // Show button if we are in Ground Mode
            if (CurrentDemoMode == DemoModeTypes.GroundCityMode)
            {
                // Add toggle Day/Night Cycle
                if (ShowCycleDayNightButton && GUI.Button(new Rect(10, 80, 180, 30), "Cycle Day/Night"))
                {
                    CycleDayNight(!IsDaytime);
                }
            }

            // Show button if there is reference to MainCityGenerator script
            if (MainCityGenerator != null)
            {
                // Randomize City Layout
                if (ShowRandomizeButton && GUI.Button(new Rect(10, 115, 180, 30), "Randomize City Layout"))
                {
                    MainCityGenerator.GenerateRandomCity();
                }

                // Add toggle City Color
                if (ShowChangeCityColorButton && GUI.Button(new Rect(10, 150, 180, 30), "Change City Color: " + MainCityGenerator.CurrentCityColor.ToString()))
                {
                    MainCityGenerator.CycleCityColor();
                }

                // Add toggle City Scale
                if (ShowChangeCitySizeButton && GUI.Button(new Rect(10, 185, 180, 30), "Change Scale: " + MainCityGenerator.CurrentSize.ToString()))
                {
                    MainCityGenerator.ChangeSize();
                    UpdateCameraPosition(MainCityGenerator.CurrentSize);
                }
                
                // Toggle current DemoMode between Space/City Modes
                if (ShowChangeDemoModeButton && GUI.Button(new Rect(10, 220, 180, 30), "Environment: " + MainCityGenerator.CurrentEnvironment.ToString()))
                {
                    // Toggle current mode
                    if (CurrentDemoMode == DemoModeTypes.GroundCityMode)
                    {
                        CurrentDemoMode = DemoModeTypes.SpaceCityMode;
                    }
                    else if (CurrentDemoMode == DemoModeTypes.SpaceCityMode)
                    {
                        CurrentDemoMode = DemoModeTypes.GroundCityMode;
                    }

                    // Change settings base on new DemoMode
                    if (CurrentDemoMode == DemoModeTypes.GroundCityMode)
                    {
                        ChangeToGround();
                    }
                    else if (CurrentDemoMode == DemoModeTypes.SpaceCityMode)
                    {
                        ChangeToSpace();
                    }
                    
                    // Update City Mesh Placement and Ground/Space settings
                    MainCityGenerator.ChangeEnvironment();
                }                
                

                // Cycle layout grid size
                if (ShowChangeLayoutGridSizeButton && GUI.Button(new Rect(10, 255, 180, 30), "Layout Scale: " + MainCityGenerator.CurrentLayoutGridSize.ToString()))
                {
                    MainCityGenerator.CycleSquareDimensions();
                    UpdateCameraPosition(MainCityGenerator.CurrentSize);
                }

                // Cycle city width
                if (ShowChangeCityWidthButton && GUI.Button(new Rect(10, 290, 180, 30), "City Width: " + MainCityGenerator.Rows.ToString()))
                {
                    MainCityGenerator.ChangeCityWidth();
                }

                // Cycle city height
                if (ShowChangeCityHeightButton && GUI.Button(new Rect(10, 325, 180, 30), "City Height: " + MainCityGenerator.Collums.ToString()))
                {
                    MainCityGenerator.ChangeCityHeight();
                }
            }
        }
    }

    // Update is called once per frame
	void Update () 
    {
        // Only handle input if there is a reference to MainCityGenerator script
        if (MainCityGenerator != null)
        {
            // Check user input
            HandleInput();
        }
	}

}
