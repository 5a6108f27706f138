/*
 * Holds one book's settings as an asset made from the editor's Create menu. It keeps addressable
 * references to every page prefab, background music with its Playables wrap mode, and addressable
 * sprites for the text backing and the buttons. It also keeps layout numbers, which the inspector
 * shows under custom labels. The Book component next to it has empty Start and Update methods.
 */
using System;
using UnityEngine;

namespace Evnero.Book
{
    public class Book : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }

    [Serializable]
    [CreateAssetMenu(fileName = "BookAsset", menuName = "电子书相关/创建书籍数据")]
    public class BookAsset : ScriptableObject
    {
        //一本书的data asset，包含了这本书下的全部页资源
        // 课本上page: 封面、目录、书页等

        public UnityEngine.AddressableAssets.AssetReferenceGameObject[] pages;
        /// <summary>
        /// Addressable reference typed to the Page component, built from an asset GUID that goes
        /// straight to the base constructor.
        /// </summary>
        public class AssetReferencePage : UnityEngine.AddressableAssets.AssetReferenceT<Page>
        {
            public AssetReferencePage(string guid) : base(guid) { }
        }

        public AudioClip backgroundMusic_;        //背景音乐音频
        public UnityEngine.AddressableAssets.AssetReferenceSprite sprite; // 每个页面的文字底板
        [CustomLabel("文字颜色")]
        public Color fontColor = new Color(1, 1, 1, 1);
        [CustomLabel("文字大小")]
        public int fontSize = 35;
        [CustomLabel("底板高度")]
        public float spriteHeight = 260;
        [CustomLabel("按钮尺寸")]
        public float btnSize = 150;
        [CustomLabel("文本框高度")]
        public float txtHeigth = 240;

        /// <summary>
        /// Per its label, X sets the text box position and Y the button position.
        /// </summary>
        [CustomLabel("x文本框y按钮,位置")]
        public Vector2 Pos = new Vector2(112, 112);

        // btn 按钮资源 ：
        /// <summary>
        /// 按钮的默认图片
        /// </summary>
        public UnityEngine.AddressableAssets.AssetReferenceSprite btnL;
        public UnityEngine.AddressableAssets.AssetReferenceSprite btnR;
        public UnityEngine.AddressableAssets.AssetReferenceSprite btnLhigtliht;
        public UnityEngine.AddressableAssets.AssetReferenceSprite btnRhigtliht;
        public UnityEngine.AddressableAssets.AssetReferenceSprite quitBtnTex;

        public UnityEngine.Playables.DirectorWrapMode backgroundMusicWrapMode_;        // playabledirectorwrapmode 播放模式
    }
}
