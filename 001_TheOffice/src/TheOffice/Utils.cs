/*
 * Static helpers that map compass angles to direction vectors, print grids and string dictionaries
 * to the Unity console, overwrite one component of a vector or colour, and compute fractional
 * parts and a blend factor. The methods share no state.
 */
using UnityEngine;

//-----------------------
// Utils
// 
// Often used utility functions
//-----------------------

namespace TheOffice
{
	public static class Utils
	{
		// VARIABLES ------------
		public static ZombieController	player;


		// FUNCTIONS ------------
		#region DirectionOffset
		static public Vector3 GetDirectionOffset(int direction)
		{
			// Only the exact angles 0, 90, 180 and 270 match; 45 or 360 falls through to
			// Vector3.one.
			if (direction == 0)
				return Vector3.forward;
			else if (direction == 90)
				return Vector3.right;
			else if (direction == 180)
				return Vector3.back;
			else if (direction == 270)
				return Vector3.left;
			else
				return Vector3.one;
		}
		#endregion

		#region PrintMap
		static public void PrintMap(FloorTile[,] mapToPrint, string label)
		{
			string	mapAsString = label + " (" + mapToPrint.GetLength(0) + "x" + mapToPrint.GetLength(1) + "):\n";

			// Each row is v (dimension 1) and each column is h (dimension 0), so a 3x2 map prints
			// two lines of three characters.
			for (int v = 0; v < mapToPrint.GetLength(1); v++)
			{
				for (int h = 0; h < mapToPrint.GetLength(0); h++)
					mapAsString += (mapToPrint[h, v] ? "X" : "Z");
				mapAsString += "\n";
			}

			MonoBehaviour.print(mapAsString);
		}

		static public void PrintMap(bool[,] mapToPrint, string label)
		{
			string	mapAsString = label + " (" + mapToPrint.GetLength(0) + "x" + mapToPrint.GetLength(1) + "):\n";
			
			for (int v = 0; v < mapToPrint.GetLength(1); v++)
			{
				for (int h = 0; h < mapToPrint.GetLength(0); h++)
					mapAsString += (mapToPrint[h, v] ? "X" : "Z");
				mapAsString += "\n";
			}
			
			MonoBehaviour.print(mapAsString);
		}
		#endregion

		#region SetAltitude
		static public Vector3 SetAltitude(this Vector3 input, float altitude)
		{
			// Vector3 is a struct, so the caller's vector changes only if it assigns the returned
			// value.
			input.y = altitude;
			return input;
		}
		#endregion

		#region SetAlpha
		static public Color SetAlpha(Color input, float alpha)
		{
			input.a = alpha;
			return input;
		}
		#endregion

		#region Fract
		static public float Fract(float input)
		{
			// Using Floor keeps results in [0,1) for negatives: -1.25 - (-2) = 0.75.
			return input - Mathf.Floor(input);
		}
		#endregion

		#region GetLerpFactor
		static public float GetLerpFactor(float factor, float deltaTime)
		{
			// With factor 5 and 0.1 s the result is 0.5, and it drops to zero or below once
			// factor*deltaTime reaches 1.
			return 1f - factor * deltaTime;
		}
		#endregion

		#region PrintDictionary
		static public void Print(this System.Collections.Generic.Dictionary<string, string> dictionary)
		{
			string	dictionaryAsString = string.Empty;

			// An empty dictionary prints an empty string.
			foreach(var item in dictionary)
				dictionaryAsString += "\t" + item.Key + ":\t" + item.Value + "\n";

			MonoBehaviour.print(dictionaryAsString);
		}
		#endregion
	}
}
