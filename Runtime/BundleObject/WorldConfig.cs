/*
 * Config for world bundles: stores the spawn point, a 360 preview position and editor toggles, and
 * adds world-specific data to the upload DTO. Validate scans every active Camera and Collider in
 * the loaded scenes, not only this object's children. It fails when a camera is tagged MainCamera
 * or when no non-trigger collider sits on the Terrain layer. When selected in the editor it draws
 * a preview frustum at World360PreviewPos while IsOpen360Preview is on.
 */
using Newtonsoft.Json;
using RaldaVio.SDK.DTO;
using RaldaVio.SDK.DTO.BundleObject.Additional;
using RaldaVio.SDK.DTO.Validation;
using UnityEngine;

namespace RaldaVio.SDK.BundleObject
{
	public class WorldConfig : BundleObjectConfig
	{
		#region Hidden Params Data Init Section
		[HideInInspector]
		public Vector3 SpawnPointPos;

		[HideInInspector]
		public float SpawnPointDirection;


		[HideInInspector]
		public Vector3 World360PreviewPos;

		[HideInInspector]
		public bool IsOpen360Preview;

		[HideInInspector]
		public bool IsEdit360PreviewPos;

		[HideInInspector]
		public bool IsEditSpawnPos;
		#endregion

		#region AssetBundle DTO Data Init Section
		public override UploadedAssetBundleDTO GetAssetBundleDTO()
		{
			var assetDTO = base.GetAssetBundleDTO();
			assetDTO.Data = JsonConvert.SerializeObject(new WorldAdditionalData(0, 0, BlockchainType.Ethereum));
			return assetDTO;
		}
		#endregion

		#region BundleParam check Section
		public override bool Validate(RulesObject data = null)
		{
			var hasMainCamera = false;
			var hasTerrainCollider = false;
			var cameras = FindObjectsOfType<Camera>();
			if (cameras != null && cameras.Length > 0)
			{
				foreach (var cam in cameras)
				{
					if (cam == null) continue;

					// One tagged camera is enough to fail, so the search stops at the first match.
					if (!cam.CompareTag("MainCamera")) continue;
					hasMainCamera = true;
					break;
				}
			}

			var colliders = FindObjectsOfType<Collider>();
			if (colliders != null && colliders.Length > 0)
			{
				foreach (var col in colliders)
				{
					if (col == null) continue;
					// NameToLayer returns -1 when no Terrain layer is defined, and no object is on
					// layer -1, so the terrain check then fails.
					if (!col.isTrigger && col.gameObject.layer == LayerMask.NameToLayer("Terrain"))
						hasTerrainCollider = true;
				}
			}

			if (hasMainCamera) Debug.LogError("Your World is have Camera with Tag \"MainCamera\". Please delete this Camera or change Tag on this Camera.");

			if (!hasTerrainCollider) Debug.LogError("Your World is doesn`t have any colliders with Layer \"Terrain\". Please change it.");
			// Both errors are logged before returning, so a world with both problems reports both.
			if (hasMainCamera || !hasTerrainCollider) return false;
			return true;
		}

		private void OnDrawGizmosSelected()
		{
			if (IsOpen360Preview)
			{
				Gizmos.color = Color.cyan;
				Gizmos.matrix = Matrix4x4.TRS(World360PreviewPos, Quaternion.identity, Vector3.one);
				// Drawn through the matrix, so the zero origin lands at World360PreviewPos: 60
				// degree field of view, near 0.1, far 2, aspect 1.778.
				Gizmos.DrawFrustum(Vector3.zero, 60f, .1f, 2, 1.778f);
				Gizmos.DrawIcon(World360PreviewPos, "Camera Gizmo");
			}
		}
        #endregion
    }
}
