/*
 * Maps an AdBoard or AdBoardConfiguration to its Name through private extension methods.
 */
using UnityEngine;

namespace PELRILOR.Rugby.AdBoards
{
	public static class AdBoardDataExtension
	{
		private static string ToString(this AdBoard adBoard) {
			return adBoard.Name;
		}

		private static string ToString(this AdBoardConfiguration config) {
			return config.Name;
		}
	}
}
