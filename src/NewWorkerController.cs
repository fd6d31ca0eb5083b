/*
 * Lets the user colour a line-art texture by tapping or clicking enclosed areas, and pan and zoom
 * it with drags, pinches or the scroll wheel. Update runs InitWorkShop once whenever a shared flag
 * asks for it, then polls single touch, two-finger touch and, when there are no touches, the
 * mouse. A short tap or click is mapped from the parent's local space to texture pixels and starts
 * RevisedQueueFloodFillCoroutine, which paints the cached pixel array and uploads it to the
 * texture. Each fill is pushed on an undo stack, and Undo and Redo replay it as a fill with the
 * old or new colour. Drags and zooms move and scale the parent RectTransform, and leaving for
 * another canvas saves the texture as a PNG once any fill has happened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;


/// <summary>
/// Expects a RawImage on this object, a sibling named Image, a parent RectTransform that is panned
/// and scaled, and a grandparent RectTransform whose screen area decides whether input counts.
/// </summary>
public class NewWorkerController : MonoBehaviour
{
    //Variables
    Texture2D image;
    private Rect imageRect;
    /// <summary>
    /// Reference size in the parent's local units that is mapped onto the texture: a local x times
    /// image.width / 1080 and a local y times image.height / 1170 give a pixel.
    /// </summary>
    private static float RECT_DEPEND_W = 1080.0f;
    private static float RECT_DEPEND_H = 1170.0f;
    /// <summary>
    /// Screen position where the current single touch began, compared with later positions to tell
    /// a tap from a drag.
    /// </summary>
    private Vector2 startPos;
    /// <summary>
    /// Tap-versus-drag threshold. Touch compares screen pixels, while the mouse compares the
    /// parent's local units.
    /// </summary>
    [SerializeField]
    private float PRESS_MARGIN = 4.0f;
    //zoom
    [SerializeField]
    private float scale_factor = 0.14f;
    private Vector2 ScreenSize;
    /// <summary>
    /// Pinching clamps to this value, and newScale reverts any scale above it.
    /// </summary>
    [SerializeField]
    private float MAXSCALE = 6.0f;
    [SerializeField]
    private float MIN_SCALE = 0.5f;
    /// <summary>
    /// Set once a fill starts; storeImageAfterChangeScene saves only when it is true.
    /// </summary>
    private bool colorHolds=false;
    private Vector2 prevDist = new Vector2(0.0f, 0.0f);
    private Vector2 curDist = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// Kept between frames so that releasing a pinch can rescale around the last pinch centre.
    /// </summary>
    private Vector2 midPoint = new Vector2(0.0f, 0.0f);
    private Vector3 originalPos;
    private GameObject parentObject;
    private static Vector3 prevPos = Vector3.zero;
    private RectTransform parentRectTransform;
    private RectTransform grandParentRectTransform;
    private RectTransform rectTransform;
    private bool isMousePressed;
    private RawImage rawImg;
    private Vector2 parentOriginPos;
    private Vector3 originPos;
    /// <summary>
    /// Vertical offset that Awake gives this object and its sibling; it is subtracted from a local
    /// y before that y is mapped to a pixel row.
    /// </summary>
    int rect_deviation = 82;
    private float SCREEN_SCALE;
    private float START_X;
    private Vector2 _lastMousePos = Vector2.zero;
    /// <summary>
    /// Working copy of the texture, indexed x + y * imageW. Flood fills edit it in place and then
    /// upload it, and isTouchEdge reads it.
    /// </summary>
    private Color32[] pixels;
    private int imageW, imageH;
    private Stack<Color32> usedColors ;
    private Stack<Color32> recalColors ;
    /// <summary>
    /// Pixels with zero RGB and alpha below this value count as fillable, while zero-RGB pixels
    /// with alpha above it count as borders.
    /// </summary>
    public int IS_GRAY_NUM=55;
    private int MOVE_FACTOR;



    /// <summary>
    /// Undo stack. recalFillers is the redo stack and is cleared on every new fill, so Redo only
    /// replays fills that Undo removed.
    /// </summary>
    private Stack<FillInfo> oldFillers;
    private Stack<FillInfo> recalFillers;

    /// <summary>
    /// Pixel coordinate stored as shorts to keep queued flood-fill points small.
    /// </summary>
    public struct Point
    {
        public Point(short aX, short aY)
        {
            x = aX;
            y = aY;
        }
        /// <summary>
        /// Casts to short, so values above 32767 wrap; texture sizes must stay within that range.
        /// </summary>
        public Point(int aX, int aY)
            : this((short)aX, (short)aY)
        { }
        public short x;
        public short y;
    }

    /// <summary>
    /// Undo/redo record: the colour a fill replaced, the colour it painted, and the pixel where it
    /// started.
    /// </summary>
    public struct FillInfo
    {
        public FillInfo(Color32 olderCol, Color32 newerColor, int startPosX, int startPosY)
        {
            oldColor = olderCol;
            newColor = newerColor;
            // Byte copies from which Undo and Redo rebuild exact Color32 values.
            oldColorRGBs = new byte[4];
            oldColorRGBs[0] = olderCol.r;
            oldColorRGBs[1] = olderCol.g;
            oldColorRGBs[2] = olderCol.b;
            oldColorRGBs[3] = olderCol.a;
            x = startPosX;
            y = startPosY;
            newColorRGBs = new byte[4];
            newColorRGBs[0] = newerColor.r;
            newColorRGBs[1] = newerColor.g;
            newColorRGBs[2] = newerColor.b;
            newColorRGBs[3] = newerColor.a;

        }
        public Color oldColor;
        public Color newColor;
        public byte[] oldColorRGBs;
        public byte[] newColorRGBs;
        public int x;
        public int y;
    }

    // Use this for initialization
    void Start()
    {

        // Panning multiplier that checkTouch applies to each touch delta.
        MOVE_FACTOR = 6;
    }


    private void Awake()
    {
        // Lifts this object and its sibling Image to the same y, the offset that the pixel mapping
        // later subtracts.
        this.transform.localPosition = new Vector2(this.transform.localPosition.x, rect_deviation);
        this.transform.parent.FindChild("Image").localPosition = new Vector2(this.transform.parent.FindChild("Image").localPosition.x, rect_deviation);
    }

    // Update is called once per frame
    void Update()
    {
        // Another controller sets this flag when the workshop opens; clearing it here makes
        // initialisation run once per opening.
        if (ClickEventManagement.IsClickWorkShopScene)
        {

            InitWorkShop();
            ClickEventManagement.IsClickWorkShopScene = false;
            Umeng.Analytics.PageBegin("workShop");
        }
        checkTouch();
        checkForMultiTouch();
        // Mouse input is read only when there are no touches, so touches, which Unity reports as
        // mouse input by default, are not handled twice.
        if (Input.touchCount == 0)
            checkInputPc();

    }


    private void InitWorkShop()
    {
        colorHolds = false;
        pencilClocked = false;
        _lastMousePos = Vector2.zero;
        oldFillers = new Stack<FillInfo>();
        recalFillers = new Stack<FillInfo>();
        Color32 originCOlor32 = Color.white;
        Debug.Log("color1 black " + originCOlor32.r+", "+originCOlor32.g+", "+originCOlor32.b+"sum is :"+(originCOlor32.r+originCOlor32.g+originCOlor32.b));
        Debug.Log("screen width is:" + Screen.width);
        ApplicationModel.RestorePerfab();
        // The texture comes from ApplicationModel after RestorePerfab, and every later pixel edit
        // goes to this object.
        image = ApplicationModel.GetCurrentText2d();
        rawImg = GetComponent<RawImage>();
        rawImg.texture = image;
        SCREEN_SCALE = CanvasScreenAutoFix.instance.scaleRatio;
        Debug.Log("scale ratio is :" + SCREEN_SCALE);
        // Centres the reference width on screen; for example, a screen 1440 wide at scale 1 gives
        // (1440 - 1080) / 2 = 180.
        START_X = (Screen.width - RECT_DEPEND_W * SCREEN_SCALE) / 2.0f;
        imageRect = new Rect(START_X, 230.0f * SCREEN_SCALE, RECT_DEPEND_W * SCREEN_SCALE, RECT_DEPEND_H * SCREEN_SCALE);
        Debug.Log("scale ratio is :" + SCREEN_SCALE);

        parentObject = transform.parent.gameObject;

        Debug.Log("parentObject rectTransform :" + parentObject.name + ": " + parentObject.GetComponent<RectTransform>().position);
        parentRectTransform = parentObject.GetComponent<RectTransform>();
        grandParentRectTransform = parentRectTransform.parent.GetComponent<RectTransform>();
        rectTransform = GetComponent<RectTransform>();
        parentOriginPos = parentRectTransform.anchoredPosition;
        ScreenSize = new Vector2(Screen.width, Screen.height);
        originalPos = transform.position;
        isMousePressed = false;
        Debug.Log(" in start : self local pos :" + transform.localPosition);
        // Snapshot of the pixels that all fills and edge checks use from now on; edits reach the
        // texture only through SetPixels32.
        pixels = image.GetPixels32();
        imageW = image.width;
        imageH = image.height;
        usedColors = new Stack<Color32>();
        recalColors = new Stack<Color32>();
        // Resets any zoom or pan left over from the last visit.
        parentRectTransform.localScale = new Vector3(1.0f,1.0f,1.0f);
        parentRectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
    }
    /// <summary>
    /// Turns every pixel that isColorGray accepts black in the cached array, then uploads the whole
    /// array to the texture.
    /// </summary>
    private void perfectImage()
    {

        for (int i = 0; i<pixels.Length; i++)
        {
            if (isColorGray(pixels[i]))
            {
                pixels[i] = Color.black;
            }
        }
        image.SetPixels32(pixels);
        image.Apply();
    }


    void OnGUI()
    {
    }

    /// <summary>
    /// Converts a pointer position into this RawImage's local space and shifts it by half the rect
    /// size, so a pivot-centred coordinate becomes an offset from the lower-left corner; for
    /// example, x = -540 in a rect 1080 wide becomes 0. The result is only logged.
    /// </summary>
    void myMouseDown(PointerEventData dat)
    {
        Vector2 localCursor;
        var rectTransform = this.GetComponent<RectTransform>();
        var pos = dat.position;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pos, null, out localCursor))
            return;
        int cursorX = (int)localCursor.x;
        int cursorY = (int)localCursor.y;
        if (cursorX < 0)
            cursorX += (int)rectTransform.rect.width / 2;
        else
            cursorX += (int)rectTransform.rect.width / 2;

        if (cursorY > 0)
            cursorY += (int)rectTransform.rect.height / 2;
        else
            cursorY += (int)rectTransform.rect.height / 2;
        Debug.Log("Correct Cursor Pos: " + cursorX + " " + cursorY);


    }
    /// <summary>
    /// Leaves the workshop for the list it came from, saving first if anything was coloured.
    /// </summary>
    public void GotoCateList()
    {
        Debug.Log("click on GotoCateList");

        // Saving must happen before the canvas is hidden, while image still holds the edited
        // pixels.
        storeImageAfterChangeScene();
        if (ApplicationModel.workShopFrom == "MyWork")
        {
            Debug.Log("go to MyWork");
            ClickEventManagement.CanvasNameInCateScene = "myWork";
            // The great-grandparent is the workshop canvas and its parent holds the sibling
            // canvases; the flag tells the target canvas to refresh.
            this.transform.parent.parent.parent.gameObject.SetActive(false);
            this.transform.parent.parent.parent.parent.FindChild("MyworkCanvas").gameObject.SetActive(true);
            ClickEventManagement.IsClickMyWorkScene = true;
        }
        else
        {
            ClickEventManagement.CanvasNameInCateScene = "imgList";
            this.transform.parent.parent.parent.gameObject.SetActive(false);
            this.transform.parent.parent.parent.parent.FindChild("ImglistCanvas").gameObject.SetActive(true);
            ClickEventManagement.IsClickImageListScene = true;
            Debug.Log("go to imgList");
        }
        Umeng.Analytics.PageEnd("workShop");

    }
    public void Gotoshare()
    {
        storeImageAfterChangeScene();
        // Drops the share preview's old texture before the share canvas is shown.
        this.transform.parent.parent.parent.parent.FindChild("ShareCanvas").GetChild(1).GetChild(0).GetChild(0).GetComponent<RawImage>().texture = null; // to clear the texture to avoid over memory usage
        this.transform.parent.parent.parent.gameObject.SetActive(false);
        this.transform.parent.parent.parent.parent.FindChild("ShareCanvas").gameObject.SetActive(true);

        ClickEventManagement.IsClickShareScene = true;
        ClickEventManagement.CanvasNameInCateScene = "share";
        Umeng.Analytics.PageEnd("workShop");
    }

    /// <summary>
    /// Skips the PNG write when no fill has happened since InitWorkShop.
    /// </summary>
    public void storeImageAfterChangeScene()
    {
        if (colorHolds == true)
        {
            StoreImagechange();
            ApplicationModel.RestorePerfab();

        }
    }


    public void StoreImagechange()
    {


        Debug.Log("StoreImagechange");
        // Writes the texture as PNG next to the current image's path with _ed appended, then marks
        // that image as edited.
        PublicToolController.FileCreatorBytes(image.EncodeToPNG(), ApplicationModel.currentImg.path + "_ed", true);
        ApplicationModel.currentImg.SetEdited();
        ApplicationModel.RestorePerfab();
    }
    /// <summary>
    /// Same fillable test the flood fill uses: zero RGB with alpha under IS_GRAY_NUM.
    /// </summary>
    private bool isInGrayArea(int x, int y)
    {
        int curPos = x + y * imageW;
        if (pixels[curPos].a < IS_GRAY_NUM && (pixels[curPos].r + pixels[curPos].g + pixels[curPos].b) == 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Checks RGB only and ignores alpha.
    /// </summary>
    bool isTransparent(Color32 col)
    {
        if (col.g == 0 && col.r == 0 && col.b == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Near-grey test with a tight margin: for example (100,104,103) gives 4 + 3 = 7, which is
    /// under 10.
    /// </summary>
    bool isGrayViaRGB(Color32 col)
    {
        if (Mathf.Abs(col.g - col.r) + Mathf.Abs(col.b - col.r) < 10)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Fully transparent and pure black pixels are excluded first; otherwise, for example,
    /// (120,130,140) gives |130 - 120| + |140 - 120| = 30, which is under 50, so it counts as grey.
    /// </summary>
    private static bool isColorGray(Color32 col)
    {
        if (col.a == 0)
            return false;
        if (col == Color.black)
            return false;
        if (Mathf.Abs(col.g - col.r) + Mathf.Abs(col.b - col.r) < 50)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same checks as isColorGray with a margin of 10 instead of 50.
    /// </summary>
    private static bool isColorGrayTendWhite(Color32 col)
    {
        if (col.a == 0)
            return false;
        if (col == Color.black)
            return false;
        if (Mathf.Abs(col.g - col.r) + Mathf.Abs(col.b - col.r) < 10)
        {
            return true;
        }
        return false;
        
    }


    /// <summary>
    /// Queue-based scanline fill: every dequeued seed paints its whole fillable run along the row,
    /// then queues fillable pixels directly above and below that run. It edits the pixels array
    /// passed in and uploads it to targettex at a few checkpoints and at the end.
    /// </summary>
    public IEnumerator RevisedQueueFloodFillCoroutine(
    Texture2D targettex, 
    int hitx, int hity, 
    Color replacecolor, 
    bool dontpush, 
    Color32[] pixels, int w, int h)
    {
        // Set for the whole run; new fills, Undo and Redo are refused until the last line clears
        // it.
        pencilClocked = true;
        int batch = 1000;

        Color32 targetcolor = pixels[hitx + hity * w];
        // Set before the first yield, so a caller reading tarGetCol right after StartCoroutine
        // already sees the clicked colour.
        tarGetCol = targetcolor;
        // Refilling with the clicked colour would change nothing, so white is painted instead.
        if (replacecolor == targetcolor)
            replacecolor = Color.white; //don't bother filling in the same color we clicked
        Queue<Point> q = new Queue<Point>();
        q.Enqueue(new Point(hitx, hity));
        int totalpointtopaint = 0;
        bool meetedge = false;
        int paintedCnt = 0;
        int interatetime = 0;
        float total = 0f;
        float maxDuration = -1f;
        float minDuration = -1f;
        while (q.Count > 0)
        {
            float start = Time.realtimeSinceStartup;
            paintedCnt++;
            Point n = q.Dequeue();

            int pIndex = n.x + n.y * w;
            //如果是白色部分
            if (pixels[pIndex] != Color.black && (pixels[pIndex]==tarGetCol ||(pixels[pIndex].a < IS_GRAY_NUM && (pixels[pIndex].r + pixels[pIndex].g + pixels[pIndex].b) == 0) ))
            {
                Point wPoint = n;
                int curPos = pIndex;
                //向左扫描出边界
                while ((wPoint.x > 0) && (pixels[curPos] != Color.black && (pixels[curPos] == tarGetCol ||(pixels[curPos].a < IS_GRAY_NUM && (pixels[curPos].r + pixels[curPos].g + pixels[curPos].b) == 0)) ))
                {
                    // Reaching column 1 or w - 2 marks that the fill touched the image edge, which
                    // turns off intermediate uploads.
                    if (!meetedge && wPoint.x == 1)
                        meetedge = true;

                    pixels[curPos] = replacecolor; //通过上色的方式给白色部分上色，同时如果这个过程中遇到边界的话我们直接退出下面的while循环
                    wPoint.x--;
                    curPos = wPoint.x + wPoint.y * w;
                }
                // The loop stops on the first pixel it did not paint, so the run starts one to the
                // right.
                int minx = wPoint.x + 1; //最左边的白色部分，准备向右绘制
                wPoint = n;
                wPoint.x++;    //准备向右绘制
                curPos = wPoint.x + wPoint.y * w;
                // Starts one right of the seed, which the left scan already painted.
                while ((wPoint.x < w - 1) && (pixels[curPos] != Color.black &&(pixels[curPos] == tarGetCol || (pixels[curPos].a < IS_GRAY_NUM && (pixels[curPos].r + pixels[curPos].g + pixels[curPos].b) == 0))))
                {

                    if (!meetedge && wPoint.x == w - 2)
                        meetedge = true;

                    pixels[wPoint.x + wPoint.y * w] = replacecolor;  //向右延展上色
                    wPoint.x++;
                    curPos = wPoint.x + wPoint.y * w;
                }
                int maxx = wPoint.x - 1;    //最右边的扫描出的
                wPoint = n;
                wPoint.y++;
                Point sPoint = n;
                sPoint.y--;

                int exPos;
                // Every pixel of the painted run checks the pixels directly above and below it.
                for (int exPosX = minx; exPosX <= maxx; exPosX++)  //检测是否需要继续塞入那些边界点
                {
                    wPoint.x = (short)exPosX;
                    sPoint.x = (short)exPosX;
                    curPos = wPoint.x + wPoint.y * w;        //正上方点
                    // The row above is checked only while y < h - 1.
                    if (wPoint.y < h - 1) //添加上方探索点
                    {
                        if ((pixels[curPos] == tarGetCol || (pixels[curPos].a < IS_GRAY_NUM && (pixels[curPos].r + pixels[curPos].g + pixels[curPos].b) == 0)))
                        {
                            q.Enqueue(wPoint);
                        }
                    }
                    exPos = sPoint.x + sPoint.y * w;        //正下方点
                    if (sPoint.y >= 0)  //添加下方探索点
                    {
                        if ((pixels[exPos] == tarGetCol || (pixels[exPos].a < IS_GRAY_NUM && (pixels[exPos].r + pixels[exPos].g + pixels[exPos].b) == 0)))
                        {
                            q.Enqueue(sPoint);
                        }
                    }


                }
            }
            // Uploads and yields at dequeue counts 1000, 2000, 8000 and 48000: batch goes 1000 →
            // 2000 → 8000 → 48000 → 384000 as interatetime grows. After meetedge is set, the rest
            // finishes in one frame.
            if (paintedCnt % batch == 0 && !meetedge)
            {
                interatetime++;
                batch = batch * 2 * interatetime;
                targettex.SetPixels32(pixels);
                targettex.Apply();

                yield return paintedCnt;
            }
            // Timing figures feed only the log line after the loop.
            float duration = Time.realtimeSinceStartup - start;
            total += duration;
            if (duration > maxDuration)
		    {
                maxDuration = duration;
		    }
		    if (minDuration >= 0f)
		    {
                minDuration = Mathf.Min(minDuration, duration);
		    }
		    else
		    {
                minDuration = duration;
		    }
        }
        Debug.Log("count:" + paintedCnt + " total:" + total + " average:" + total / paintedCnt + " max:" + maxDuration + " min:" + minDuration);

        // Final upload, whatever checkpoints were hit.
        targettex.SetPixels32(pixels);
        targettex.Apply();
        pencilClocked = false;
    }  

    public Color tarGetCol;
    private bool pencilClocked = false;

    /// <summary>
    /// Mouse handling: the scroll wheel zooms around the cursor, and a press then release either
    /// pans or fills depending on how far the cursor moved.
    /// </summary>
    public void checkInputPc()
    {

        Debug.Log("start click!");
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            float scrollFace = Input.GetAxis("Mouse ScrollWheel");
            Vector3 curPos = Input.mousePosition;
            // Returning here also skips the button checks below for this frame.
            if (RectTransformUtility.RectangleContainsScreenPoint(grandParentRectTransform, curPos, Camera.main) == false)
                return;
            Vector2 canvasLocalPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(grandParentRectTransform, Input.mousePosition, Camera.main, out canvasLocalPos);
            
            Vector2 anchoredLocalPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, Input.mousePosition, Camera.main, out anchoredLocalPos);

            // Dividing by the absolute value keeps only the sign, so every scroll event changes
            // the scale by exactly ±scale_factor, for example 1.0 to 1.14.
            Vector2 sizeAfter = new Vector2(parentObject.transform.localScale.x + scale_factor * scrollFace / Mathf.Abs(scrollFace), parentObject.transform.localScale.y + scale_factor * scrollFace / Mathf.Abs(scrollFace));
            
            // Scales above 5 snap back to 4; for example, 4.9 + 0.14 = 5.04 becomes 4.
            if (sizeAfter.x > 5.0f || sizeAfter.y > 5.0f)            // 把放大的尺寸强制为这个原则
            {
                sizeAfter = new Vector2(4.0f, 4.0f);
            }
            newScale(anchoredLocalPos, sizeAfter);
        }
        if (Input.GetMouseButtonDown(0))
        {
            
                Vector2 curPointAnchor = Input.mousePosition;
                
                if (RectTransformUtility.RectangleContainsScreenPoint(grandParentRectTransform, curPointAnchor, Camera.main) == false)
                    return;
                Vector2 anchoredLocalPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, curPointAnchor, Camera.main, out anchoredLocalPos);
                // The press point is kept in the parent's local space so the release can be
                // compared with it.
                _lastMousePos = anchoredLocalPos;            
        }
        if (Input.GetMouseButtonUp(0))
        {
            
            if (RectTransformUtility.RectangleContainsScreenPoint(grandParentRectTransform, Input.mousePosition, Camera.main) == false)
                return; 
            //check whether we go to drag or we go to find grey area and fill it
            Vector2 anchoredLocalPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, Input.mousePosition, Camera.main, out anchoredLocalPos);
            
            // Moving more than PRESS_MARGIN counts as a drag, and the image shifts by the
            // local-space difference.
            if (Vector2.Distance(_lastMousePos, anchoredLocalPos) > PRESS_MARGIN)
            {
                parentRectTransform.anchoredPosition += (anchoredLocalPos - _lastMousePos);
                return;
            }
            //是否碰壁了，如果碰壁了则不响应这次点击
            float ratioX = image.width / RECT_DEPEND_W;
            float ratioY = image.height / RECT_DEPEND_H;
            // Border pixels, points outside the texture and fills already running are ignored.
            if(!isTouchEdge((int)(anchoredLocalPos.x* ratioX), (int)((anchoredLocalPos.y - rect_deviation) * ratioY))&&!pencilClocked)
            {
                StartCoroutine(RevisedQueueFloodFillCoroutine(image, (int)(anchoredLocalPos.x * ratioX), (int)((anchoredLocalPos.y - rect_deviation) * ratioY), WorkShopManagerController.instance.GetPencilColor(), false, pixels, imageW, imageH));
                colorHolds = true;
                recalFillers.Clear();
                // Must run after StartCoroutine, because tarGetCol is written by the coroutine's
                // synchronous first step.
                pusholdFillersStack(tarGetCol, WorkShopManagerController.instance.GetPencilColor(), (int)(anchoredLocalPos.x * ratioX), (int)((anchoredLocalPos.y - rect_deviation) * ratioY));
            }
        }
    }


    /// <summary>
    /// True for points outside the texture, pure black pixels, and zero-RGB pixels with alpha above
    /// IS_GRAY_NUM; fills are not started there.
    /// </summary>
    bool isTouchEdge(int hitX, int hitY)
    {
        if (hitX < 0 || hitY < 0 || hitX >= imageW || hitY >= imageH)
            return true;
        int curPos = hitX + hitY * imageW;
        if (pixels[curPos] == Color.black || (pixels[curPos].a > IS_GRAY_NUM && (pixels[curPos].r + pixels[curPos].g + pixels[curPos].b) == 0))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A zero-RGB target, such as transparent paper, is recorded as white, so undoing that fill
    /// paints white.
    /// </summary>
    void pusholdFillersStack(Color tarGetCol, Color replaceColor, int x, int y)
    {
        if(tarGetCol.r == 0.0f && tarGetCol.g == 0.0f && tarGetCol.b == 0.0f)
            tarGetCol = Color.white;
        oldFillers.Push(new FillInfo(tarGetCol, replaceColor, x, y));
    }

    /// <summary>
    /// Single-touch handling: Began records the start, Moved pans, and Ended either fills on a
    /// short tap or eases the image back inside its bounds.
    /// </summary>
    void checkTouch()
    {
        if (Input.touchCount == 1)
        {
            // Touches outside the grandparent are ignored in every phase, including the end of a
            // drag.
            if (RectTransformUtility.RectangleContainsScreenPoint(grandParentRectTransform, Input.GetTouch(0).position, Camera.main) == false)
                return;
            Vector2 anchoredLocalPos;    
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, Input.GetTouch(0).position, Camera.main, out anchoredLocalPos);
            float ratioX = image.width / RECT_DEPEND_W;
            float ratioY = image.height / RECT_DEPEND_H;


            Touch touch = Input.GetTouch(0);
            Vector2 curPointAnchor = touch.position;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    startPos = curPointAnchor;
                    break;
                case TouchPhase.Moved:
                    if (Vector2.Distance(touch.position, startPos) > PRESS_MARGIN)
                    {
                        // Pans by the raw screen delta times MOVE_FACTOR, bypassing
                        // anchoredPosition.
                        parentObject.transform.localPosition +=
                            (Vector3.right * touch.deltaPosition.x * MOVE_FACTOR
                            + Vector3.up * touch.deltaPosition.y * MOVE_FACTOR);
                    }
                    
                    break;
                case TouchPhase.Ended:
                    // A touch ending within PRESS_MARGIN of its start is a tap and fills the area
                    // under it.
                    if (Vector2.Distance(touch.position, startPos) < PRESS_MARGIN)
                    {
                        if (!isTouchEdge((int)(anchoredLocalPos.x * ratioX), (int)((anchoredLocalPos.y - rect_deviation) * ratioY))&&!pencilClocked)
                        {
                            StartCoroutine(RevisedQueueFloodFillCoroutine(image, (int)(anchoredLocalPos.x * ratioX), (int)((anchoredLocalPos.y - rect_deviation) * ratioY), WorkShopManagerController.instance.GetPencilColor(), false, pixels, imageW, imageH));
                            colorHolds = true;
                            recalFillers.Clear();
                            pusholdFillersStack(tarGetCol, WorkShopManagerController.instance.GetPencilColor(), (int)(anchoredLocalPos.x * ratioX), (int)((anchoredLocalPos.y - rect_deviation) * ratioY));
                        }
                        
                    }
                    else
                    {
                        // Keeps the scaled image covering its frame: x must stay in [width - width
                        // * scale, 0]. For example, width 1080 at scale 2 allows [-1080, 0], so
                        // 200 becomes 0 and -1500 becomes -1080; y works the same way.
                        float posLimX = parentRectTransform.anchoredPosition.x;
                        float posLimY = parentRectTransform.anchoredPosition.y;
                        if (parentRectTransform.anchoredPosition.x > 0)
                        {
                            posLimX = 0;
                        }
                        if (parentRectTransform.anchoredPosition.y > 0)
                        {
                            posLimY = 0;
                        }
                        if (parentRectTransform.anchoredPosition.x < -parentRectTransform.rect.width * parentRectTransform.localScale.x + parentRectTransform.rect.width)
                        {
                            posLimX = -parentRectTransform.rect.width * parentRectTransform.localScale.x + parentRectTransform.rect.width;
                        }
                        if (parentRectTransform.anchoredPosition.y < -parentRectTransform.rect.height * parentRectTransform.localScale.y + parentRectTransform.rect.height)
                        {
                            posLimY = -parentRectTransform.rect.height * parentRectTransform.localScale.y + parentRectTransform.rect.height;
                        }
                        if (posLimX != parentRectTransform.anchoredPosition.x || posLimY != parentRectTransform.anchoredPosition.y)
                        {
                            // The correction is animated over 0.3 seconds instead of snapping.
                            StartCoroutine(MoveToPosition(parentRectTransform, new Vector2(posLimX, posLimY), 0.3f));
                        }
                        
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Moves anchoredPosition from where it is now to the target over TimeToMove seconds, one step
    /// per frame.
    /// </summary>
    IEnumerator MoveToPosition(RectTransform rectTransform, Vector2 postion, float TimeToMove)
    {
        Vector2 currentPos = rectTransform.anchoredPosition;
        float t = 0f;
        while (t < 1f)
        {
            // At 60 frames per second with 0.3 seconds, t grows by about 0.056 a frame and reaches
            // 1 in about 18 frames; Vector2.Lerp clamps t, so the last frame lands exactly on the
            // target.
            t += Time.deltaTime / TimeToMove;
            rectTransform.anchoredPosition = Vector2.Lerp(currentPos, postion, t);
            yield return null;
        }
    }

    /// <summary>
    /// Two-finger pinch: each frame in which both fingers move changes the scale by one step around
    /// their midpoint.
    /// </summary>
    void checkForMultiTouch()
    {
        if (Input.touchCount == 2)
        {

            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    midPoint = new Vector2((Input.GetTouch(0).position.x + Input.GetTouch(1).position.x) / 2.0f, (Input.GetTouch(0).position.y + Input.GetTouch(1).position.y) / 2.0f);


                    //缩放
                    Vector2 curInGrandParentPos;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(grandParentRectTransform, midPoint, Camera.main, out curInGrandParentPos);

                    Vector2 curAnchoredPos;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, midPoint, Camera.main, out curAnchoredPos);


                    curDist = Input.GetTouch(0).position - Input.GetTouch(1).position;
                    // The previous finger separation is rebuilt by subtracting each touch's
                    // deltaPosition.
                    prevDist = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
                    float touchDelta = curDist.magnitude - prevDist.magnitude;

                    Vector2 sizeAfter;
                    // Only the direction of the change matters, not its size.
                    if (touchDelta > 0.0f)
                    {
                        sizeAfter = new Vector2(parentRectTransform.localScale.x + scale_factor, parentRectTransform.localScale.y + scale_factor);
                    }
                    else
                    {
                        sizeAfter = new Vector2(parentRectTransform.localScale.x - scale_factor, parentRectTransform.localScale.y - scale_factor);
                    }
                    if (sizeAfter.x > MAXSCALE || sizeAfter.y > MAXSCALE)            // 把放大的尺寸强制为这个原则
                    {
                        sizeAfter = new Vector2(MAXSCALE, MAXSCALE);
                    }

                    newScale(curAnchoredPos, sizeAfter);
                }
            }
            // On release, a scale above 5 snaps to 4 around the last midpoint; a scale between 4
            // and 5 stays as it is.
            if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
            {
                Vector2 sizeAfter = new Vector2(parentRectTransform.localScale.x, parentRectTransform.localScale.y);

                if (sizeAfter.x > 5.0f || sizeAfter.y > 5.0f)            // 把放大的尺寸强制为这个原则
                {
                    sizeAfter = new Vector2(4.0f, 4.0f);
                }
                Vector2 curAnchoredPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, midPoint, Camera.main, out curAnchoredPos);

                newScale(curAnchoredPos, sizeAfter);
            }


        }

    }

    /// <summary>
    /// Scales the parent uniformly to scaleTo.x while keeping the parent-local point fromParent
    /// fixed on screen.
    /// </summary>
    void newScale(Vector2 fromParent, Vector2 scaleTo)
    {

        Vector2 origin = parentRectTransform.anchoredPosition;
        Vector2 sizeBefore = parentRectTransform.localScale;
        //  求缩放图案左偏，下偏的情况
        Vector2 scaleDiff = Vector2.Scale(fromParent, scaleTo - sizeBefore);
        parentRectTransform.anchoredPosition = origin - scaleDiff;
        parentRectTransform.localScale = Vector3.one * scaleTo.x;
        // At scale 1 or below, the view resets to unscaled and centred.
        if (parentRectTransform.localScale.x <= 1.0f)
        {
            parentRectTransform.localScale = new Vector3(1.0f,1.0f,1.0f);
            parentRectTransform.anchoredPosition = new Vector2(0, 0);           // 恢复
        }

        // Above MAXSCALE, the previous scale and position are restored.
        if (parentRectTransform.localScale.x > MAXSCALE)
        {
            parentRectTransform.localScale = sizeBefore;
            parentRectTransform.anchoredPosition = origin;            // 恢复
        }
    }

    /// <summary>
    /// Undoes by refilling from the recorded seed with the recorded old colour; the seed now holds
    /// the new colour, which becomes the fill's target.
    /// </summary>
    public void Undo()
    {
        if (oldFillers.Count <= 0 || pencilClocked)
            return;
        FillInfo fillInf = oldFillers.Pop();
        Color32 drawedColor = new Color32(fillInf.oldColorRGBs[0], fillInf.oldColorRGBs[1], fillInf.oldColorRGBs[2], fillInf.oldColorRGBs[3]);
        StartCoroutine(RevisedQueueFloodFillCoroutine(image, fillInf.x, fillInf.y, drawedColor, true, pixels, imageW, imageH));
        recalFillers.Push(fillInf);
    }

    /// <summary>
    /// Redoes by refilling from the same seed with the recorded new colour, then moves the record
    /// back onto the undo stack.
    /// </summary>
    public void Redo()
    {
        if (recalFillers.Count <= 0 || pencilClocked)
            return;
        FillInfo fillInf = recalFillers.Pop();
        Color32 drawedColor = new Color32(fillInf.newColorRGBs[0], fillInf.newColorRGBs[1], fillInf.newColorRGBs[2], fillInf.newColorRGBs[3]);
        StartCoroutine(RevisedQueueFloodFillCoroutine(image, fillInf.x, fillInf.y, drawedColor, true, pixels, imageW, imageH));
        oldFillers.Push(fillInf);
    }
}
