// A stand-in for Unity's engine: vectors, the camera, maths, randomness, the log and the application.
namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v) {
			return new Vector3(v.x, v.y, 0);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator *(Vector3 v, float f) {
			return new Vector3(v.x * f, v.y * f, v.z * f);
		}
	}

	// A turn about z, the only axis the scripts turn about, kept as Unity keeps turns: a quaternion in floats, its Euler angles worked out when read.
	public struct Quaternion {
		/// <summary>
		/// Unity's Quaternion also holds x and y. This one keeps only z and w, so it holds turns
		/// about z alone.
		/// </summary>
		public float z, w;

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion { z = a.w * b.z + a.z * b.w, w = a.w * b.w - a.z * b.z };
		}

		// Degrees from 0 up to 360, as Unity reports them, off by a float's rounding.
		public Vector3 eulerAngles {
			get {
				float degrees = System.MathF.Atan2(2 * w * z, 1 - 2 * z * z) * 180 / System.MathF.PI;
				return new Vector3(0, 0, degrees < 0 ? degrees + 360 : degrees);
			}
		}
	}

	// A plain orthographic camera: a screen of pixelWidth x pixelHeight shows orthographicSize world units above and below its position.
	public class Camera : MonoBehaviour {
		public int pixelWidth = 800;
		public int pixelHeight = 600;
		public float orthographicSize = 5;

		public Vector3 ScreenToWorldPoint(Vector3 point) {
			float unit = 2 * orthographicSize / pixelHeight;
			var centre = transform.position;
			return new Vector3(centre.x + (point.x - pixelWidth / 2f) * unit, centre.y + (point.y - pixelHeight / 2f) * unit, centre.z + point.z);
		}
	}

	public static class Mathf {
		public static float Abs(float f) {
			return System.Math.Abs(f);
		}

		public static float Ceil(float f) {
			return System.MathF.Ceiling(f);
		}

		public static float Round(float f) {
			return System.MathF.Round(f);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		// The upper bound is left out.
		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			System.Console.WriteLine(message);
		}
	}

	// Quit ends play, not the process: the host's loop reads isPlaying.
	public static class Application {
		public static bool isPlaying { get; private set; } = true;

		public static void Quit() {
			isPlaying = false;
		}
	}
}
