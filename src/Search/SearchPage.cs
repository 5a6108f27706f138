/*
 * Stateful UIWidgets widget for search, whose state is created as a _StateSearchPage instance.
 */
using Evnero;
using UnityEngine;
using Unity.UIWidgets.widgets;
using UnityEngine.SceneManagement;
using Unity.UIWidgets.foundation;
using Evnero.Book;
using AudioManager;

namespace Search
{
    public class SearchPage : StatefulWidget
    {
        public override State createState() { return new _StateSearchPage(); }
    }

}
