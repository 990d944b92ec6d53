/*
 * Builds a grid city out of prefab pieces under this object's transform and rebuilds it whenever a
 * setting changes. GenerateRandomCity destroys the previously spawned objects and fills a grid of
 * codes in which every third line in each direction is a street and the crossings are
 * intersections. It then walks that grid and hands each cell to one of four spawn methods, with a
 * prefab array picked by environment and color. The spawn methods share one placement rule,
 * centering the grid on the transform with cells CityScale.x apart, and one weighted random pick
 * of a prefab. Public methods cycle environment, color, grid preset, scale or grid extent and then
 * regenerate, while SetupCityOptions only stores settings.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// For each color and environment three prefab arrays are kept: blocks, streets and intersections.
/// The unprefixed City* and Space* arrays serve the Brown color. Street arrays are shared by
/// horizontal and vertical streets, which differ only in rotation.
/// </summary>
public class RandomCityGenerator : MonoBehaviour {
    public CityEnvironmentTypes CurrentEnvironment = CityEnvironmentTypes.Ground;
    public CityColorTypes CurrentCityColor = CityColorTypes.Brown;
    public GameObject[] CityBlocksPrefabs;
    public GameObject[] CityStreetsPrefabs;
    public GameObject[] CityIntersectionsPrefabs;
    public GameObject[] BlueCityBlocksPrefabs;
    public GameObject[] BlueCityStreetsPrefabs;
    public GameObject[] BlueCityIntersectionsPrefabs;
    public GameObject[] RedCityBlocksPrefabs;
    public GameObject[] RedCityStreetsPrefabs;
    public GameObject[] RedCityIntersectionsPrefabs;
    public GameObject[] DarkCityBlocksPrefabs;
    public GameObject[] DarkCityStreetsPrefabs;
    public GameObject[] DarkCityIntersectionsPrefabs;
    public GameObject[] YellowCityBlocksPrefabs;
    public GameObject[] YellowCityStreetsPrefabs;
    public GameObject[] YellowCityIntersectionsPrefabs;
    public GameObject[] WhiteCityBlocksPrefabs;
    public GameObject[] WhiteCityStreetsPrefabs;
    public GameObject[] WhiteCityIntersectionsPrefabs;
    public GameObject[] GrayCityBlocksPrefabs;
    public GameObject[] GrayCityStreetsPrefabs;
    public GameObject[] GrayCityIntersectionsPrefabs;
    /// <summary>
    /// Used when CurrentEnvironment is OuterSpace, in place of the Ground arrays above.
    /// </summary>
    public GameObject[] SpaceBlocksPrefabs;
    public GameObject[] SpaceStreetsPrefabs;
    public GameObject[] SpaceIntersectionsPrefabs;
    public GameObject[] BlueSpaceBlocksPrefabs;
    public GameObject[] BlueSpaceStreetsPrefabs;
    public GameObject[] BlueSpaceIntersectionsPrefabs;
    public GameObject[] RedSpaceBlocksPrefabs;
    public GameObject[] RedSpaceStreetsPrefabs;
    public GameObject[] RedSpaceIntersectionsPrefabs;
    public GameObject[] DarkSpaceBlocksPrefabs;
    public GameObject[] DarkSpaceStreetsPrefabs;
    public GameObject[] DarkSpaceIntersectionsPrefabs;
    public GameObject[] YellowSpaceBlocksPrefabs;
    public GameObject[] YellowSpaceStreetsPrefabs;
    public GameObject[] YellowSpaceIntersectionsPrefabs;
    public GameObject[] WhiteSpaceBlocksPrefabs;
    public GameObject[] WhiteSpaceStreetsPrefabs;
    public GameObject[] WhiteSpaceIntersectionsPrefabs;
    public GameObject[] GraySpaceBlocksPrefabs;
    public GameObject[] GraySpaceStreetsPrefabs;
    public GameObject[] GraySpaceIntersectionsPrefabs;        
    /// <summary>
    /// Cached in Start and again lazily in GenerateRandomCity. Every spawned piece is parented to
    /// it and placed relative to its world position.
    /// </summary>
    private Transform cityTransform;
    /// <summary>
    /// With this default, Start copies the 16 by 16 preset into Rows and Collums, replacing the 13
    /// by 13 written below.
    /// </summary>
    public LayoutGridSizeTypes CurrentLayoutGridSize = LayoutGridSizeTypes.Huge_16x16;
    /// <summary>
    /// One int array per outer index, each Rows long. Cells hold 0 for a block or one of the street
    /// and intersection codes below, and the grid is rebuilt from scratch on each generation.
    /// </summary>
    List<int[]> CityLayoutGrid;
    public SizeTypes CurrentSize;
    /// <summary>
    /// Every object spawned by the last generation, kept so RemoveOldCity can destroy them; the
    /// list is created on first use if it is null.
    /// </summary>
    public List<GameObject> CityGOs;
    /// <summary>
    /// Presets for the four layout sizes. UpdateGridSize truncates x into Rows and y into Collums,
    /// so (8.7, 8) would give 8 and 8.
    /// </summary>
    public Vector2 SmallSquareDimensions = new Vector2(4f,4f);
    public Vector2 MediumSquareDimensions = new Vector2(8f,8f);
    public Vector2 LargeSquareDimensions = new Vector2(12f,12f);
    public Vector2 HugeSquareDimensions = new Vector2(16f,16f);
    /// <summary>
    /// Applied as the localScale of every piece and, through its x component only, as the distance
    /// between neighbouring cells on both axes.
    /// </summary>
    public Vector3 CityScale = new Vector3(1f,1f,1f);
    public Vector3 SmallScale = new Vector3(1f,1f,1f);
    public Vector3 MediumScale = new Vector3(1.5f,1.5f,1.5f);
    public Vector3 LargeScale = new Vector3(2f,2f,2f);
    /// <summary>
    /// Grid extent. UpdateGridSize replaces these with the preset for CurrentLayoutGridSize, so
    /// values set here only last until Start or a preset change runs it.
    /// </summary>
    public int Rows = 13;
    public int Collums = 13;
    /// <summary>
    /// Text copy of the last layout, one digit per cell and one line per outer array; a 4 by 4 grid
    /// gives 3113, 2002, 2002 and 3113 on four lines.
    /// </summary>
    public string CityLayoutString = string.Empty;
    /// <summary>
    /// Per-kind counters, reset at each generation and used only to number the names of spawned
    /// objects.
    /// </summary>
    int numberOfIntersectionsGenerated = 0;
    int numberOfHorzStreetsGenerated = 0;
    int numberOfVertStreetsGenerated = 0;
    int numberOfCityBlocksGenerated = 0;

    /// <summary>
    /// Cell codes written into CityLayoutGrid; 0 is left for city blocks.
    /// </summary>
    int cityStreetsVert = 1;
    int cityStreetsHorz = 2;
    int cityIntersection = 3;

	/// <summary>
	/// Stores color, environment and grid preset, applies the preset's extent, and then lets rowsIn
	/// and collumsIn replace it when useCustomSettings is true. The override has to come after
	/// UpdateGridSize or the preset would win. Nothing is rebuilt here, so a caller running after
	/// Start must call GenerateRandomCity itself.
	/// </summary>
	public void SetupCityOptions(CityColorTypes cityColor, CityEnvironmentTypes cityEnviron, LayoutGridSizeTypes cityLayoutSize, bool useCustomSettings, int rowsIn, int collumsIn)
    {
        CurrentCityColor = cityColor;
        CurrentEnvironment = cityEnviron;
        CurrentLayoutGridSize = cityLayoutSize;
        this.UpdateGridSize();
        if (useCustomSettings == true)
        {
            Rows = rowsIn;
            Collums = collumsIn;
        }
    }

    /// <summary>
    /// Toggles between Ground and OuterSpace and rebuilds. Any other environment value is left
    /// unchanged, and GenerateRandomCity then clears the old city but spawns nothing for it.
    /// </summary>
    public void ChangeEnvironment()
    {
        if (CurrentEnvironment == CityEnvironmentTypes.Ground)
        {
            CurrentEnvironment = CityEnvironmentTypes.OuterSpace;
        }
        else if (CurrentEnvironment == CityEnvironmentTypes.OuterSpace)
        {
            CurrentEnvironment = CityEnvironmentTypes.Ground;
        }

        GenerateRandomCity();
    }

    /// <summary>
    /// Steps Brown, Blue, Red, Dark, Yellow, White, Gray and back to Brown, then rebuilds with the
    /// new prefab set. The layout comes out the same, but prefab choices and block rotations are
    /// rolled again.
    /// </summary>
    public void CycleCityColor()
    {
        if (CurrentCityColor == CityColorTypes.Brown)
        {
            CurrentCityColor = CityColorTypes.Blue;
        }
        else if (CurrentCityColor == CityColorTypes.Blue)
        {
            CurrentCityColor = CityColorTypes.Red;
        }
        else if (CurrentCityColor == CityColorTypes.Red)
        {
            CurrentCityColor = CityColorTypes.Dark;
        }
        else if (CurrentCityColor == CityColorTypes.Dark)
        {
            CurrentCityColor = CityColorTypes.Yellow;
        }
        else if (CurrentCityColor == CityColorTypes.Yellow)
        {
            CurrentCityColor = CityColorTypes.White;
        }
        else if (CurrentCityColor == CityColorTypes.White)
        {
            CurrentCityColor = CityColorTypes.Gray;
        }
        else if (CurrentCityColor == CityColorTypes.Gray)
        {
            CurrentCityColor = CityColorTypes.Brown;
        }

        GenerateRandomCity();
    }

    /// <summary>
    /// Cycles Small, Medium, Large, Huge and back to Small. It then resets Rows and Collums from
    /// the preset, discarding any custom extent or width and height steps, before rebuilding.
    /// </summary>
    public void CycleSquareDimensions()
    {
        if (CurrentLayoutGridSize == LayoutGridSizeTypes.Huge_16x16)
        {
            CurrentLayoutGridSize = LayoutGridSizeTypes.Small_4x4;
        }
        else if (CurrentLayoutGridSize == LayoutGridSizeTypes.Small_4x4)
        {
            CurrentLayoutGridSize = LayoutGridSizeTypes.Medium_8x8;
        }
        else if (CurrentLayoutGridSize == LayoutGridSizeTypes.Medium_8x8)
        {
            CurrentLayoutGridSize = LayoutGridSizeTypes.Large_12x12;
        }
        else if (CurrentLayoutGridSize == LayoutGridSizeTypes.Large_12x12)
        {
            CurrentLayoutGridSize = LayoutGridSizeTypes.Huge_16x16;
        }

        this.UpdateGridSize();

        GenerateRandomCity();
    }

    /// <summary>
    /// Copies the preset for the current grid size into Rows and Collums. If the value matches none
    /// of the four presets, the current extent is kept.
    /// </summary>
    void UpdateGridSize()
    {
        if (CurrentLayoutGridSize == LayoutGridSizeTypes.Small_4x4)
        {
            Rows = (int)SmallSquareDimensions.x;
            Collums = (int)SmallSquareDimensions.y;
        }
        else if (CurrentLayoutGridSize == LayoutGridSizeTypes.Medium_8x8)
        {
            Rows = (int)MediumSquareDimensions.x;
            Collums = (int)MediumSquareDimensions.y;
        }
        else if (CurrentLayoutGridSize == LayoutGridSizeTypes.Large_12x12)
        {
            Rows = (int)LargeSquareDimensions.x;
            Collums = (int)LargeSquareDimensions.y;
        }
        else if (CurrentLayoutGridSize == LayoutGridSizeTypes.Huge_16x16)
        {
            Rows = (int)HugeSquareDimensions.x;
            Collums = (int)HugeSquareDimensions.y;
        }        
    }

    /// <summary>
    /// Cycles Small, Medium, Large and back to Small. Scale changes both piece size and cell
    /// spacing, so the whole city grows or shrinks around the transform.
    /// </summary>
    public void ChangeSize()
    {
        if (CurrentSize == SizeTypes.Small)
        {
            CurrentSize = SizeTypes.Medium;
        }
        else if (CurrentSize == SizeTypes.Medium)
        {
            CurrentSize = SizeTypes.Large;
        }
        else if (CurrentSize == SizeTypes.Large)
        {
            CurrentSize = SizeTypes.Small;
        }

        this.UpdateCityScale();

        GenerateRandomCity();
    }

    /// <summary>
    /// Copies one of the three scale presets into CityScale; with Medium, pieces get scale 1.5 and
    /// are placed 1.5 units apart. Any other SizeTypes value leaves CityScale unchanged.
    /// </summary>
    void UpdateCityScale()
    {
        switch (CurrentSize)
        {
            case SizeTypes.Small:
                CityScale = SmallScale;
                break;
            case SizeTypes.Medium:
                CityScale = MediumScale;
                break;
            case SizeTypes.Large:
                CityScale = LargeScale;
                break;
        }
    }

    /// <summary>
    /// The transform must be cached and the scale and extent set before the first generation reads
    /// them. UpdateGridSize here replaces whatever Rows and Collums held in the inspector.
    /// </summary>
    void Start()
    {
        cityTransform = transform;
        this.UpdateCityScale();
        this.UpdateGridSize();
        GenerateRandomCity();
    }

    /// <summary>
    /// Destroys every spawned piece and empties the list, or creates the list on the first call so
    /// the spawn methods can add to it. Unity's Destroy takes effect at the end of the frame, so
    /// the old pieces still exist briefly alongside the new ones.
    /// </summary>
    void RemoveOldCity()
    {
        if (CityGOs != null)
        {
            for (int i = 0; i < CityGOs.Count; i++)
            {
                Destroy(CityGOs[i]);
            }
            CityGOs.Clear();
        }
        else
        {
            CityGOs = new List<GameObject>();
        }
    }

    public void GenerateRandomCity()
    {
        // A public caller may run this before Start has cached the transform.
        if (cityTransform == null)
        {
            cityTransform = transform;
        }

        // Clearing first keeps CityGOs holding only the pieces of the city built below.
        RemoveOldCity();
        
        CityLayoutString = string.Empty;

        numberOfCityBlocksGenerated = 0;
        numberOfHorzStreetsGenerated = 0;
        numberOfIntersectionsGenerated = 0;
        numberOfVertStreetsGenerated = 0;

        // The outer list gets Collums arrays, each Rows long, so i runs over Collums and j over
        // Rows.
        CityLayoutGrid = new List<int[]>();
        for (int c = 0; c < Collums; c++)
        {
            int[] currentRow = new int[Rows];
            CityLayoutGrid.Add(currentRow);
        }

        // A cell is a vertical street when i is divisible by 3, a horizontal street when j is, and
        // an intersection when both are; all other cells stay 0 and become blocks. For example
        // (0,0) is 3, (0,1) is 1, (1,0) is 2 and (1,1) is 0.
        for (int i = 0; i < CityLayoutGrid.Count; i++)
        {
            for (int j = 0; j < CityLayoutGrid[i].Length; j++)
            {
                if (i % 3 == 0)
                {
                    if (j % 3 == 0)
                    {
                        CityLayoutGrid[i][j] = cityIntersection; // 3  
                    }
                    else
                    {
                        CityLayoutGrid[i][j] = cityStreetsVert; // 1
                    }
                }

                // This test repeats the intersection case, so the outcome does not depend on which
                // of the two tests runs last.
                if (j % 3 == 0)
                {
                    if (i % 3 == 0)
                    {
                        CityLayoutGrid[i][j] = cityIntersection; // 3  
                    }
                    else
                    {
                        CityLayoutGrid[i][j] = cityStreetsHorz; // 2
                    }
                }

                // The digit is appended after both tests, so it records the final code of the
                // cell.
                CityLayoutString += CityLayoutGrid[i][j].ToString();
            }
            CityLayoutString += "\n";
        }

        // The second pass spawns pieces: environment selects Ground or Space arrays, color selects
        // the array within them, and the cell code selects the spawn method.
        for (int i = 0; i < CityLayoutGrid.Count; i++)
        {
            for (int j = 0; j < CityLayoutGrid[i].Length; j++)
            {
                if (CurrentEnvironment == CityEnvironmentTypes.Ground)
                {
                    if (CityLayoutGrid[i][j] == cityIntersection) // Generate intersection
                    {
                        if (CurrentCityColor == CityColorTypes.Brown)
                        {
                            this.GenerateCityIntersection(CityIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Blue)
                        {
                            this.GenerateCityIntersection(BlueCityIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Red)
                        {
                            this.GenerateCityIntersection(RedCityIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Dark)
                        {
                            this.GenerateCityIntersection(DarkCityIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Yellow)
                        {
                            this.GenerateCityIntersection(YellowCityIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.White)
                        {
                            this.GenerateCityIntersection(WhiteCityIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Gray)
                        {
                            this.GenerateCityIntersection(GrayCityIntersectionsPrefabs, i, j);
                        }
                    }

                    // Horizontal and vertical streets draw from the same street array; only the
                    // spawn method, and so the rotation, differs.
                    if (CityLayoutGrid[i][j] == cityStreetsHorz) // Horizontal streets
                    {
                        if (CurrentCityColor == CityColorTypes.Brown)
                        {
                            this.GenerateCityStreetHorz(CityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Blue)
                        {
                            this.GenerateCityStreetHorz(BlueCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Red)
                        {
                            this.GenerateCityStreetHorz(RedCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Dark)
                        {
                            this.GenerateCityStreetHorz(DarkCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Yellow)
                        {
                            this.GenerateCityStreetHorz(YellowCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.White)
                        {
                            this.GenerateCityStreetHorz(WhiteCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Gray)
                        {
                            this.GenerateCityStreetHorz(GrayCityStreetsPrefabs, i, j);
                        }
                    }

                    if (CityLayoutGrid[i][j] == cityStreetsVert) // Vertical streets
                    {
                        if (CurrentCityColor == CityColorTypes.Brown)
                        {
                            this.GenerateCityStreetVert(CityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Blue)
                        {
                            this.GenerateCityStreetVert(BlueCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Red)
                        {
                            this.GenerateCityStreetVert(RedCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Dark)
                        {
                            this.GenerateCityStreetVert(DarkCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Yellow)
                        {
                            this.GenerateCityStreetVert(YellowCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.White)
                        {
                            this.GenerateCityStreetVert(WhiteCityStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Gray)
                        {
                            this.GenerateCityStreetVert(GrayCityStreetsPrefabs, i, j);
                        }
                    }

                    // Code 0 marks every cell that lies on neither kind of street line.
                    if (CityLayoutGrid[i][j] == 0) // Generate City Blocks
                    {
                        if (CurrentCityColor == CityColorTypes.Brown)
                        {
                            this.GenerateRandomCityBlock(CityBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Blue)
                        {
                            this.GenerateRandomCityBlock(BlueCityBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Red)
                        {
                            this.GenerateRandomCityBlock(RedCityBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Dark)
                        {
                            this.GenerateRandomCityBlock(DarkCityBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Yellow)
                        {
                            this.GenerateRandomCityBlock(YellowCityBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.White)
                        {
                            this.GenerateRandomCityBlock(WhiteCityBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Gray)
                        {
                            this.GenerateRandomCityBlock(GrayCityBlocksPrefabs, i, j);
                        }
                    }
                }
                else if (CurrentEnvironment == CityEnvironmentTypes.OuterSpace)
                {
                    if (CityLayoutGrid[i][j] == cityIntersection) // Generate intersection
                    {
                        if (CurrentCityColor == CityColorTypes.Brown)
                        {
                            this.GenerateCityIntersection(SpaceIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Blue)
                        {
                            this.GenerateCityIntersection(BlueSpaceIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Red)
                        {
                            this.GenerateCityIntersection(RedSpaceIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Dark)
                        {
                            this.GenerateCityIntersection(DarkSpaceIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Yellow)
                        {
                            this.GenerateCityIntersection(YellowSpaceIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.White)
                        {
                            this.GenerateCityIntersection(WhiteSpaceIntersectionsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Gray)
                        {
                            this.GenerateCityIntersection(GraySpaceIntersectionsPrefabs, i, j);
                        }
                    }

                    if (CityLayoutGrid[i][j] == cityStreetsHorz) // HORZ
                    {
                        if (CurrentCityColor == CityColorTypes.Brown)
                        {
                            this.GenerateCityStreetHorz(SpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Blue)
                        {
                            this.GenerateCityStreetHorz(BlueSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Red)
                        {
                            this.GenerateCityStreetHorz(RedSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Dark)
                        {
                            this.GenerateCityStreetHorz(DarkSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Yellow)
                        {
                            this.GenerateCityStreetHorz(YellowSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.White)
                        {
                            this.GenerateCityStreetHorz(WhiteSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Gray)
                        {
                            this.GenerateCityStreetHorz(GraySpaceStreetsPrefabs, i, j);
                        }
                    }

                    if (CityLayoutGrid[i][j] == cityStreetsVert) // VERT
                    {
                        if (CurrentCityColor == CityColorTypes.Brown)
                        {
                            this.GenerateCityStreetVert(SpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Blue)
                        {
                            this.GenerateCityStreetVert(BlueSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Red)
                        {
                            this.GenerateCityStreetVert(RedSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Dark)
                        {
                            this.GenerateCityStreetVert(DarkSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Yellow)
                        {
                            this.GenerateCityStreetVert(YellowSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.White)
                        {
                            this.GenerateCityStreetVert(WhiteSpaceStreetsPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Gray)
                        {
                            this.GenerateCityStreetVert(GraySpaceStreetsPrefabs, i, j);
                        }
                    }

                    if (CityLayoutGrid[i][j] == 0) // Generate City Blocks
                    {
                        if (CurrentCityColor == CityColorTypes.Brown)
                        {
                            GenerateRandomCityBlock(SpaceBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Blue)
                        {
                            GenerateRandomCityBlock(BlueSpaceBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Red)
                        {
                            GenerateRandomCityBlock(RedSpaceBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Dark)
                        {
                            GenerateRandomCityBlock(DarkSpaceBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Yellow)
                        {
                            GenerateRandomCityBlock(YellowSpaceBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.White)
                        {
                            GenerateRandomCityBlock(WhiteSpaceBlocksPrefabs, i, j);
                        }
                        else if (CurrentCityColor == CityColorTypes.Gray)
                        {
                            GenerateRandomCityBlock(GraySpaceBlocksPrefabs, i, j);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns one intersection with no rotation. Indices are shifted by half the extent so the grid
    /// centers on the transform. With Rows 16, i = 0 becomes -8 and lands 8 cells toward +x, while
    /// i = 15 becomes 7 and lands 7 cells toward -x.
    /// </summary>
    void GenerateCityIntersection(GameObject[] goPrefabList, int rowNum, int collumNum)
    {
        // The first index is offset by Rows/2 and the second by Collums/2, both using integer
        // division, so 13/2 gives 6.
        rowNum -= Rows/2;
        collumNum -= Collums/2;

        numberOfIntersectionsGenerated++;
        // Both axes step by CityScale.x, and y is fixed at world 0 whatever the transform's
        // height.
        Vector3 pos = new Vector3(cityTransform.position.x-(rowNum * CityScale.x), 0, cityTransform.position.z - (collumNum * CityScale.x));
        // Unity's integer Random.Range excludes its maximum, so this yields 0 to Length-2. The
        // next step splits the chance of index Length-2 with the last index, so with 4 prefabs the
        // odds are 1/3, 1/3, 1/6 and 1/6, and with 2 prefabs each gets 1/2.
        float randomBuildingLong = Random.Range(0, goPrefabList.Length - 1);
        int randomBuildingInt = (int)randomBuildingLong;

        if (randomBuildingInt == goPrefabList.Length - 2 && Random.Range(0, 100) < 50)
        {
            randomBuildingInt++;
        }

        // Pulls an index past the end back to the last element.
        if (randomBuildingInt >= goPrefabList.Length)
        {
            randomBuildingInt--;
        }

        GameObject BlockGO = Instantiate(goPrefabList[randomBuildingInt], pos, Quaternion.identity) as GameObject;
        // The parent assignment keeps the world position computed above. Setting localScale after
        // parenting makes CityScale relative to the parent's scale.
        BlockGO.transform.parent = cityTransform;
        // The name carries the running count and the centered offsets; the first intersection of a
        // 16 by 16 grid is named CityIntersection_1_-8R -8C.
        BlockGO.name = "CityIntersection_" + numberOfIntersectionsGenerated.ToString() + "_" + rowNum.ToString() + "R " + collumNum.ToString() + "C ";
        BlockGO.transform.localScale = CityScale;
        // Recorded so the next generation can destroy it.
        CityGOs.Add(BlockGO);
    }

    /// <summary>
    /// Uses the same placement and prefab pick as intersections, but the piece is turned 90 degrees
    /// about Y so it runs along the other axis from a vertical street.
    /// </summary>
    void GenerateCityStreetHorz(GameObject[] goPrefabList, int rowNum, int collumNum)
    {
        rowNum -= Rows / 2;
        collumNum -= Collums / 2;

        numberOfHorzStreetsGenerated++;
        Vector3 angle = new Vector3(0, 90, 0);
        Quaternion normalRot = Quaternion.Euler(angle);
        Vector3 pos = new Vector3(cityTransform.position.x - (rowNum * CityScale.x), 0, cityTransform.position.z - (collumNum * CityScale.x));
        float randomBuildingLong = Random.Range(0, goPrefabList.Length - 1);
        int randomBuildingInt = (int)randomBuildingLong;

        if (randomBuildingInt == goPrefabList.Length - 2 && Random.Range(0, 100) < 50)
        {
            randomBuildingInt++;
        }

        if (randomBuildingInt >= goPrefabList.Length)
        {
            randomBuildingInt--;
        }

        GameObject BlockGO = Instantiate(goPrefabList[randomBuildingInt], pos, normalRot) as GameObject;
        BlockGO.transform.parent = cityTransform;
        BlockGO.name = "CityStreetHorz_" + numberOfHorzStreetsGenerated.ToString() + "_" + rowNum.ToString() + "R " + collumNum.ToString() + "C ";
        BlockGO.transform.localScale = CityScale;
        CityGOs.Add(BlockGO);
    }

    /// <summary>
    /// Same as the horizontal case, except the piece gets no rotation and keeps the prefab's own
    /// orientation.
    /// </summary>
    void GenerateCityStreetVert(GameObject[] goPrefabList, int rowNum, int collumNum)
    {
        rowNum -= Rows / 2;
        collumNum -= Collums / 2;

        numberOfVertStreetsGenerated++;
        Vector3 angle = new Vector3(0, 0, 0);
        Quaternion normalRot = Quaternion.Euler(angle);
        Vector3 pos = new Vector3(cityTransform.position.x - (rowNum * CityScale.x), 0, cityTransform.position.z - (collumNum * CityScale.x));
        float randomBuildingLong = Random.Range(0, goPrefabList.Length - 1);
        int randomBuildingInt = (int)randomBuildingLong;

        if (randomBuildingInt == goPrefabList.Length - 2 && Random.Range(0, 100) < 50)
        {
            randomBuildingInt++;
        }

        if (randomBuildingInt >= goPrefabList.Length)
        {
            randomBuildingInt--;
        }

        GameObject BlockGO = Instantiate(goPrefabList[randomBuildingInt], pos, normalRot) as GameObject;
        BlockGO.transform.parent = cityTransform;
        BlockGO.name = "CityStreetVert_" + numberOfVertStreetsGenerated.ToString() + "_" + rowNum.ToString() + "R " + collumNum.ToString() + "C ";
        BlockGO.transform.localScale = CityScale;
        CityGOs.Add(BlockGO);
    }

    /// <summary>
    /// Spawns a block with one of four quarter-turn headings and, in OuterSpace, a 25% chance of
    /// being flipped.
    /// </summary>
    void GenerateRandomCityBlock(GameObject[] goPrefabList, int rowNum, int collumNum)
    {
        rowNum -= Rows / 2;
        collumNum -= Collums / 2;

        numberOfCityBlocksGenerated++;
        // Integer Range(1, 5) yields 1 to 4, each with chance 1/4, which the branches below map to
        // -90, 0, 90 or 180 degrees about Y.
        float randomAngleFloat = Random.Range(1, 5);
        float randomAngle = 0;
        float upsidedownAngle = 0;
        int randomAngleInt = (int)randomAngleFloat;

        if (randomAngleInt == 1)
        {
            randomAngle = -90;
        }
        else if (randomAngleInt == 2)
        {
            randomAngle = 0;
        }
        else if (randomAngleInt == 3)
        {
            randomAngle = 90;
        }
        else if (randomAngleInt == 4)
        {
            randomAngle = 180;
        }

        // Range(0, 100) < 25 holds for 25 of the 100 values. The 180 degree turn about Z puts the
        // block upside down.
        if (CurrentEnvironment == CityEnvironmentTypes.OuterSpace && Random.Range(0, 100) < 25)
        {
            upsidedownAngle = 180;
        }

        Vector3 angle = new Vector3(0, randomAngle, upsidedownAngle);
        Quaternion normalRot = Quaternion.Euler(angle);
        Vector3 pos = new Vector3(cityTransform.position.x - (rowNum * CityScale.x), 0, cityTransform.position.z - (collumNum * CityScale.x));
        float randomBuildingLong = Random.Range(0, goPrefabList.Length - 1);
        int randomBuildingInt = (int)randomBuildingLong;

        if (randomBuildingInt == goPrefabList.Length - 2 && Random.Range(0,100) < 50)
        {
            randomBuildingInt++;
        }

        if (randomBuildingInt >= goPrefabList.Length)
        {
            randomBuildingInt--;
        }

        GameObject BlockGO = Instantiate(goPrefabList[randomBuildingInt], pos, normalRot) as GameObject;
        BlockGO.transform.parent = cityTransform;
        // Unlike the other names, this one starts with the chosen prefab index, as in
        // CityBlock2_5_-7R -6C.
        BlockGO.name = "CityBlock" + randomBuildingInt.ToString() + "_" + numberOfCityBlocksGenerated.ToString() + "_" + rowNum.ToString() + "R " + collumNum.ToString() + "C ";
        BlockGO.transform.localScale = CityScale;
        CityGOs.Add(BlockGO);
    }

    /// <summary>
    /// Grows Rows by 3 while it is below 19 and otherwise wraps to 3, so 16 goes to 19 and then 3,
    /// and 3 runs 6, 9, up to 21 before wrapping. Rows sets the length of each inner array, the j
    /// range. Steps of 3 keep Rows mod 3: a width of 16 or 19 ends on a street line, while
    /// multiples of 3 leave two cells past the last street line.
    /// </summary>
    public void ChangeCityWidth()
    {
        if (Rows < 19)
        {
            Rows += 3;
        }
        else
        {
            Rows = 3;
        }
        GenerateRandomCity();
    }

    /// <summary>
    /// Same cycle for Collums, which sets how many inner arrays the grid has, the i range. For
    /// example 13 goes to 16, 19 and then 3.
    /// </summary>
    public void ChangeCityHeight()
    {
        if (Collums < 19)
        {
            Collums += 3;
        }
        else
        {
            Collums = 3;
        }
        GenerateRandomCity();
    }
}
