/*
 * Declares the stateful widget whose state is StateAudioPlayerContent.
 */
using Unity.UIWidgets.widgets;

namespace AudioPage {
	public class AudioPlayerContent : StatefulWidget {
		public override State createState()                      {
			return new StateAudioPlayerContent();
		}
	}
}
