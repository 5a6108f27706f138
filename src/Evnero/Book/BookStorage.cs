/*
 * Defines an editor-created asset holding a list of book catalogue entries. Each entry has a name,
 * id and description, and references a thumbnail, the book asset and a loading-screen sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evnero.Book
{
    [CreateAssetMenu(fileName = "BookStorageAsset", menuName = "电子书相关/创建书籍仓库数据")]
    [System.Serializable]
    public class BookStorageAsset : ScriptableObject
    {
        //书籍仓库数据
        public List<BookStorage> dataList_;

    }


    [System.Serializable]
    public class BookStorage
    {
        //书籍名称
        public string bookName_;
        //书籍id
        public string bookId_;
        //书籍描述
        [Multiline]
        public string bookDescription_;
        //书籍图片
        public UnityEngine.AddressableAssets.AssetReferenceSprite bookThumbnail_;
        //书籍文件对应的资源引用
        public UnityEngine.AddressableAssets.AssetReference bookAssetRef_;
        //加载界面中的图片
        public Sprite bookLoadInterface_;
    }
}
