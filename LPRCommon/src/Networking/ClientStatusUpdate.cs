/*
 * Serializable record holding a client's ID, its latest frame and its latest number plate.
 */
using System;
using System.Drawing;

namespace LPRCommon.Networking {
	[Serializable]
	public class ClientStatusUpdate {
		public int ID;
		public Bitmap CurrentFrame;
		public string LastNumberPlate;
	}
}
