/*
 * Draws a debug-only on-screen panel with FPS, Unity profiler memory figures and, optionally, GC
 * statistics, plus a button that shows or hides the panel. Update counts frames and turns them
 * into an FPS value once per sampling window. OnGUI samples GC data when isShowGC is on, then
 * rebuilds and draws the text. The text is laid out in rows whose size comes from a scale worked
 * out once in Start, which must run before anything is drawn.
 */
using System;
using UnityEngine;
using System.Linq;
using TeldaRel;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Common {
  public class ProfileStats : MonoBehaviour {
    /// <summary>
    /// Byte divisors used when formatting; sizeMB is 1,048,576, so 52,428,800 bytes prints as 50.00
    /// MB.
    /// </summary>
    public const int sizeKB = 1024;
    public const int sizeMB = sizeKB * sizeKB;

    [SerializeField]
    private bool isShow = true;
    [SerializeField]
    private long fpsUpdateInterval = 200;
    [SerializeField]
    private float fontSizeBase = 24;
    [SerializeField]
    private bool isShowSubMemory = false;
    [SerializeField]
    private bool isShowGC = false;
    [SerializeField]
    private bool isShowEditor = false;
    [SerializeField]
    private Vector2 position = new Vector2(5.0f, 85.0f);

    /// <summary>
    /// Extra height per text row, added to fontSizeBase in every rect calculation; at 0 a row is
    /// exactly one base font size tall.
    /// </summary>
    private float linePaddingBase = 0;
    private string debugText = string.Empty;
    private long usedMemSize = 0;
    private long maxUsedMemSize = 0;
    private float lastCollectTime = 0f;
    private float lastCollectNum = 0;
    private float collectDeltaTime = 0;
    private float lastCollectDeltaTime = 0;
    /// <summary>
    /// Starts far in the past so the first profileStats call takes an allocation sample at once.
    /// </summary>
    private float lastAllocSet = -9999;
    private long allocRate = 0;
    private float scale = 1.0f;
    /// <summary>
    /// Baseline for the first allocation sample: unless the heap is already above 500 MB, the first
    /// diff is negative and allocRate stays 0 until the second window.
    /// </summary>
    private long lastAllocMemSize = 500 * sizeMB;
    private int lineCount = 0;
    private float fps;
    private GUIStyle style;
    private GUIStyleState styleState;

    private Rect buttonRect;
    private Rect buttonBackRect;

    private Rect labelRect;
    private Rect labelBackRect;
    private int lastLineCount;

    private long startTime;
    private int passedFrames = 0;

    void Start() {
      if (!Debug.isDebugBuild) {
        Destroy(gameObject);
      }
      // Picks the axis that limits the fit: if the screen is proportionally wider than the base
      // layout (smaller height/width ratio), height sets the scale, otherwise width does.
      var baseRate = CameraController.ScreenSetting.BaseHeight / CameraController.ScreenSetting.BaseWidth;
      var nowRate = (float)Screen.height / (float)Screen.width;
      if (baseRate > nowRate) {
        scale = Screen.height / CameraController.ScreenSetting.BaseHeight;
      } else {
        scale = Screen.width / CameraController.ScreenSetting.BaseWidth;
      }
      style = new GUIStyle();
      style.fontSize = (int)(fontSizeBase * scale);
      styleState = new GUIStyleState();
      styleState.textColor = Color.white;
      style.normal = styleState;
      useGUILayout = false;
      fps = 0;

      // The button strip is one scaled row tall and 300 scaled pixels wide; the clickable rect is
      // shifted 5 scaled pixels right of its background box.
      buttonBackRect = new Rect(position.x, position.y, 300 * scale, (fontSizeBase + linePaddingBase) * scale);
      buttonRect = new Rect(position.x + 5 * scale, position.y, 300 * scale, (fontSizeBase + linePaddingBase) * scale);
    }

    void Update() {
      var currentTime = DateUtil.UnixTime();
      if (startTime == 0) {
        startTime = currentTime;
      }
      passedFrames++;
      // Averages over the whole window rather than per frame; the ×1000 reads the time values as
      // milliseconds, e.g. 12 frames over 200 gives 12 / 200 × 1000 = 60 FPS.
      if (currentTime >= startTime + fpsUpdateInterval) {
        fps = (float)passedFrames / (currentTime - startTime) * 1000;
        startTime = currentTime;
        passedFrames = 0;
      }
    }

    void OnGUI() {
      // OnGUI can run several times per frame, so GC sampling happens at that rate, and only while
      // isShowGC is set.
      if (isShowGC) {
        profileStats();
      }
      if (isShow) {
        if (Application.isPlaying) {
          drawStats();
        } else if (isShowEditor) {
          drawStats();
        }
      }
      // ボタンぼん
      if (Application.isPlaying) {
        GUI.Box(buttonBackRect, string.Empty);
        if (GUI.Button(buttonRect, "Profile Stats On/Off", style)) {
          isShow = !isShow;
        }
      }
    }

    // メモリプロファイル用
    void profileStats() {
      // Compares the generation-0 collection count with the last one seen; when it changes,
      // collectDeltaTime becomes the real time between the two most recently observed collections,
      // and lastCollectDeltaTime records the frame delta at that moment.
      var ccount = System.GC.CollectionCount(0);
      if (lastCollectNum != ccount) {
        lastCollectNum = ccount;
        collectDeltaTime = Time.realtimeSinceStartup - lastCollectTime;
        lastCollectTime = Time.realtimeSinceStartup;
        lastCollectDeltaTime = Time.deltaTime;
      }

      usedMemSize = System.GC.GetTotalMemory(false);
      if (usedMemSize > maxUsedMemSize) {
        maxUsedMemSize = usedMemSize;
      }

      // Samples heap growth at most every 0.3 s of real time; allocRate is growth per window, not
      // per second, and a drop (for example after a collection) leaves the previous rate in place.
      if (Time.realtimeSinceStartup - lastAllocSet > 0.3f) {
        var diff = usedMemSize - lastAllocMemSize;
        lastAllocMemSize = usedMemSize;
        lastAllocSet = Time.realtimeSinceStartup;

        if (diff >= 0) {
          allocRate = diff;
        }
      }
    }

    void drawStats() {
      // 統計情報
      UpdateDebugText();
      GUI.Box(labelBackRect, string.Empty);
      GUI.Label(labelRect, debugText, style);
    }

    private void UpdateDebugText() {
      // The text is rebuilt from scratch on every draw, so flags toggled at run time take effect
      // on the next draw.
      debugText = string.Empty;
      debugText += fps.ToString("0.000") + " FPS\n";
      debugText += "Used Prog Heap        " + ((float)Profiler.usedHeapSize / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
      debugText += "Mono Used                 " + ((float)Profiler.GetMonoUsedSize() / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
      debugText += "Mono Heap                 " + ((float)Profiler.GetMonoHeapSize() / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
      debugText += "System Memory         " + SystemInfo.systemMemorySize + " MB" + Constants.NL;
      if (isShowSubMemory) {
        debugText += "Total Reserved Mem        " + ((float)Profiler.GetTotalReservedMemory() / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
        debugText += "Total Alloc Mem               " + ((float)Profiler.GetTotalAllocatedMemory() / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
        debugText += "Total Unused Res-Mem  " + ((float)Profiler.GetTotalUnusedReservedMemory() / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
        debugText += "Graphic Memory            " + SystemInfo.graphicsMemorySize + " MB" + Constants.NL;
      }
      if (isShowGC) {
        debugText += "Used Mem                      " + ((float)usedMemSize / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
        debugText += "Max Used Mem              " + ((float)maxUsedMemSize / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
        debugText += "Allocation rate               " + ((float)(allocRate) / (float)sizeMB).ToString("0.00") + " MB" + Constants.NL;
        debugText += "Collection frequency      " + collectDeltaTime.ToString("0.00") + " s" + Constants.NL;
        debugText += "Last collect delta            " + lastCollectDeltaTime.ToString("0.000") + " s (" + (1 / lastCollectDeltaTime).ToString("0.0") + " fps)" + Constants.NL;
      }
      // The background height is (lineCount + 1) rows, and both rects are rebuilt only when the
      // count changes, e.g. when isShowSubMemory is toggled; with fontSizeBase 24, scale 1 and
      // position.y 85, the panel starts two rows down at y = 133.
      lineCount = debugText.ToList().Where(c => c.Equals('\n')).Count();
      if(lastLineCount != lineCount) {
        lastLineCount = lineCount;
        labelBackRect = new Rect(position.x, position.y + (fontSizeBase + linePaddingBase) * 2 * scale, 400 * scale, (fontSizeBase + linePaddingBase) * (lineCount + 1) * scale);
        labelRect = new Rect(position.x + 5 * scale, position.y + (fontSizeBase + linePaddingBase) * 2 * scale, 400 * scale, (fontSizeBase + linePaddingBase) * (lineCount + 1) * scale);  
      }
    }
  }
}
