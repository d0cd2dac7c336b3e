/*
 * Holds a paused script run: the script rows, the current line, a wait count and optional integer
 * arguments, all saved and loaded in one fixed order.
 */
using ext.util;
using java.io;
using java.lang;
using kairo.unity.util;

namespace game
{
	public class DelayEvent {
		public int line_;
		public int wait_;
		public int[][] script_;
		public int[] argi_;

		public DelayEvent() {
			line_ = 0;
			wait_ = 0;
			script_ = null;
		}

		public DelayEvent(int[][] script, int line, int wait, int[] argi) {
			this.line_ = line;
			this.wait_ = wait;
			this.script_ = script;
			this.argi_ = null;
			// Copies the arguments so later changes to the caller's array do not reach the event;
			// a null argument array stays null.
			if (argi != null) {
				this.argi_ = new int[argi.Length];
				JSystem.Arraycopy(argi, 0, this.argi_, 0, this.argi_.Length);
			}
		}

	    /// <summary>
	    /// Field order must match Deserialize.
	    /// </summary>
	    public void Serialize(OutputStream stream) {
            StreamUtil.WriteInt(stream, this.line_);
            StreamUtil.WriteInt(stream, this.wait_);
            Lib.WriteIntDoubleArray(stream, this.script_);
            StreamUtil.WriteArray(stream, this.argi_, 4);
	    }

        public void Deserialize(InputStream stream) {
            this.line_ = StreamUtil.ReadInt(stream);
            this.wait_ = StreamUtil.ReadInt(stream);
            this.script_ = Lib.ReadIntDoubleArray(stream);
            this.argi_ = StreamUtil.ReadArray<int[]>(stream, 4);
        }
	}
}
