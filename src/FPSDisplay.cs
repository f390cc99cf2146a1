/*
 * Draws the average frame rate in red. Awake fills 60 samples with 1.0, Update swaps the oldest
 * for frame time divided by time scale, and OnGUI shows 1 over their mean. It reads near 1 fps at
 * first and climbs over the first 60 frames.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class FPSDisplay : MonoBehaviour {
 
    const int BufSize = 60; // 60 = 1 秒間の buffersize
    List<float> dtList = new List<float>();
 
    void Awake(){
        // 一応、あらかじめバッファに入れておく
        for (int i=0; i<BufSize; i++)
        dtList.Add(1.0f);
    }
void Update(){
         
        // 先頭を削除
        dtList.RemoveAt(0);
 
        // 最後尾に追加
        dtList.Add(Time.deltaTime / Time.timeScale);
}
 
    // FPS を画面に表示
    void OnGUI(){
         
        // 平均計算
        float sum = 0;

        foreach (float dt in dtList){
            sum += dt;
        }        
        float averageDt = sum / BufSize;

        // 画面サイズからフォントサイズを設定
        int width = Screen.width, height = Screen.height;
        GUIStyle style = new GUIStyle();         
        Rect rect = new Rect(0, height*20/100, width, height*22/100);        
        style.alignment = TextAnchor.UpperLeft;
        // On a 1080-pixel-high screen this gives a 108-point font, in a box starting a fifth of
        // the way down.
        style.fontSize = height * 2/20;
        style.normal.textColor = Color.red;

        float fps = 1.0f / averageDt;

        string text = string.Format("{0:000.} fps", fps);
        GUI.Label(rect, text, style);
    }
 
}
