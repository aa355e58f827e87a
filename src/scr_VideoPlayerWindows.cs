using UnityEngine;

/// <summary>
/// The Windows movie player: the movie being played, and the texture its frames are decoded
/// into. No decoder is here, so no frame is ever written to OutputTexture.
/// </summary>
public class scr_VideoPlayerWindows : MonoBehaviour
{
	public class Movie
	{
		public string path;
		public bool RequiresFlipY;
	}

	public Movie MovieInstance { get; set; }
	public Texture OutputTexture { get; set; }
}
