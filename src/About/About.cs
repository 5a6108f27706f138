/*
 * Builds a static, scrollable about page on a white background: a top row with a tappable back
 * arrow and a title, then a long descriptive paragraph with the app icon below it at the right
 * edge. Nothing here holds state, and the only interaction is the arrow, which closes the page
 * through the nearest Navigator. Images are loaded by asset name through Image.asset.
 */
using UnityEngine;
using System.Collections.Generic;

using Unity.UIWidgets.widgets;
using Unity.UIWidgets.ui;
using Unity.UIWidgets.material;
using Unity.UIWidgets.painting;
using Unity.UIWidgets.service;
using Unity.UIWidgets.rendering;

using Color = Unity.UIWidgets.ui.Color;

namespace About {
	    public class About : StatelessWidget{
        public override Widget build (BuildContext context) {
            // The scroll view lets the long paragraph run past the screen height. The outer column
            // stretches children to full width, while the inner column aligns to the end, so the
            // icon sits on the right. The icon's 72 right padding matches the text's 72 right
            // padding, so the icon's right edge lines up with the text block's right edge.
            return new Container(
                color: Colors.white,
                child: new SingleChildScrollView(
                    child:new Column(crossAxisAlignment: CrossAxisAlignment.stretch, children :new List<Widget> {
                        new Container(
                            padding: EdgeInsets.only(36,36,0,0),
                            child: new Row(children:new List<Widget>() {
                                 new GestureDetector(
                                     child:Image.asset("ic_arrow_gray",width:24,height:24),
                                     onTap:()=>{
                                        // Popping removes this page from the route stack and
                                        // returns to the route that pushed it. It needs a
                                        // Navigator above this context.
                                        Navigator.of(context).pop();
                                     }
                                 ),   
                                new Container(
                                    padding: EdgeInsets.only(16,0,0,0),
                                    child:new Text("关于",
                                        style:new TextStyle(fontSize: 15,color:Common.CColor.a3)
                                    )
                                ) ,      
                            })
                        ),
                        new Column(crossAxisAlignment: CrossAxisAlignment.end, children:new List<Widget>(){
                            new Container(
                                padding: EdgeInsets.only(72,16,72,0),
                                child:new Text(
                                    "        fenvetec，专注0-6岁中国孩子的双语教育启蒙者是一款学前儿童必备的早教启蒙APP，汇集了幼儿喜欢的绘本故事，卡通动画，中英文儿歌，国学古诗等内容。为爸爸妈妈们提供一站式育儿方案。\n        魔耳朵以孩子的兴趣启蒙为出发点，让孩子在学习的中独立思考，自由学习，享受探索世界的乐趣。魔耳朵专注启蒙，而不仅仅是教育。我们专注于启发，而不仅仅是学习。我们专注于能力培养，而不只是单一认知。我们专注于寓教于乐，而不是填鸭式教学。让早教更轻松，孩子学习更快乐!",
                                        style: new TextStyle(color:Common.CColor.a3,fontSize:13,height:2)
                                    )
                                ),
                            new Container(
                                padding:EdgeInsets.only(0,0,72,0),
                                child: Image.asset("icon",width:100,height:100)
                            )
                        })
                    })
                )
            );
        }
    }
}
