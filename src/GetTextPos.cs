/*
 * Finds where a character or substring of a UI Text lies in world space. It lays out the text with
 * a TextGenerator, reads the four vertices of a character's quad and maps their centre through the
 * canvas scale and the Text's transform. Pressing Space starts a demo that moves a marker object
 * across every character of textComp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//运行时根据ugui的Text属性里，通过参数传入的子字符串定位该子字符串在世界坐标系下的位置的中点位置
public class GetTextPos : MonoBehaviour
{
    public Text textComp;//目标string
    public Canvas canvas;
    public GameObject go;
    public Text text;
    private int pos;
    /// <summary>
    /// 查找目标字符串
    /// </summary>
    /// <param name="canvas">所在画布</param>
    /// <param name="text">所在文本框</param>
    /// <param name="strFragment">查找的字符串</param>
    /// <returns></returns>
    public Vector3 GetPosAtText(Canvas canvas, Text text, string strFragment)
    {
        Vector3 vRetPos = Vector3.zero;
        // Only the first occurrence is used. Character indices are 1-based here, so the start is
        // nSub + 1 and the end is nSub + Length, and the result is the midpoint of those two
        // characters.
        int nSub = text.text.IndexOf(strFragment);

        if (nSub > -1)
        {
            //返回起止点的中心点
            Vector3 vStart = GetPosAtText(canvas, text, nSub + 1);
            Vector3 vEnd = GetPosAtText(canvas, text, nSub + strFragment.Length);
            vRetPos = (vStart + vEnd) * 0.5f;
        }
        else
        {
            // Not found gives -1, which fails the range check in the int overload, so the result
            // is the Text's own pivot in world space.
            vRetPos = GetPosAtText(canvas, text, nSub);
        }

        return vRetPos;
    }

    /// <summary>
    /// 按照顶点得到char所在的中心位置
    /// </summary>
    /// <param name="canvas"></param>
    /// <param name="text"></param>
    /// <param name="charIndex"></param>
    /// <returns></returns>
    public Vector3 GetPosAtText(Canvas canvas, Text text, int charIndex)
    {
        string drawText = text.text;
        Vector3 vRetPos = Vector3.zero;
        // charIndex is 1-based. Out-of-range values leave the position at zero before the
        // transform below.
        if (charIndex <= drawText.Length && charIndex > 0)
        {
            TextGenerator gen = new TextGenerator(drawText.Length);
            Vector2 extents = text.gameObject.GetComponent<RectTransform>().rect.size;
            gen.Populate(drawText, text.GetGenerationSettings(extents));

            int newLine = drawText.Substring(0, charIndex).Split('\n').Length - 1;
            int whiteSpace = drawText.Substring(0, charIndex).Split(' ').Length;
            // This equals (charIndex - 1 + newLine) * 4. For "ab\ncd" and charIndex 4, newLine is
            // 1, so the quad starts at vertex 16.
            int indexOfTextQuad = charIndex * 4 + newLine * 4 - 4;

            if (indexOfTextQuad < gen.vertexCount)
            {
                vRetPos = (gen.verts[indexOfTextQuad].position +
                    gen.verts[indexOfTextQuad + 1].position +
                    gen.verts[indexOfTextQuad + 2].position +
                    gen.verts[indexOfTextQuad + 3].position) / 4f;
            }
        }
        // Generator vertices are in canvas-scaled pixels, so dividing by scaleFactor gives the
        // Text's local units before TransformPoint maps them to world space.
        vRetPos /= canvas.scaleFactor;
        vRetPos = text.transform.TransformPoint(vRetPos);

        return vRetPos;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Code to execute when the space key is pressed down once.
            StartCoroutine(ShowFindTextCharEffect());
        }
    }
    /// <summary>
    /// Each Space press starts another coroutine, and all of them share pos. After a one-frame
    /// wait, go steps through indices 1 to Length, one every 0.5 seconds.
    /// </summary>
    public IEnumerator ShowFindTextCharEffect()
    {
        pos = 0;
        yield return null;
        while (pos < textComp.text.Length)
        {
            go.transform.position = GetPosAtText(canvas, textComp, pos + 1);
            pos++;
            yield return new WaitForSeconds(0.5f);
        }
    }
}
