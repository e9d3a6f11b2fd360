// Stand-in for Unity Standard Assets' MeshCombineUtility, written for this build from its callers: no Standard Assets here.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility {

	// A struct, as CombineChildren fills one and stores copies of it.
	public struct MeshInstance {
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	// One mesh holding every instance's vertices moved by its transform and the triangles of its
	// submesh. Strips are not built: the triangles are kept as a list either way.
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips) {
		List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>(), uv2 = new List<Vector2>();
		List<int> triangles = new List<int>();
		foreach (MeshInstance combine in combines) {
			if (combine.mesh == null) continue;
			Mesh mesh = combine.mesh;
			int start = vertices.Count, count = mesh.vertexCount;
			foreach (Vector3 v in mesh.vertices) vertices.Add(combine.transform.MultiplyPoint(v));
			Vector3[] meshNormals = mesh.normals;
			for (int i = 0; i < count; i++) normals.Add(i < meshNormals.Length ? combine.transform.MultiplyVector(meshNormals[i]).normalized : Vector3.zero);
			Vector2[] meshUv = mesh.uv, meshUv2 = mesh.uv2;
			for (int i = 0; i < count; i++) {
				uv.Add(i < meshUv.Length ? meshUv[i] : Vector2.zero);
				uv2.Add(i < meshUv2.Length ? meshUv2[i] : Vector2.zero);
			}
			if (combine.subMeshIndex >= 0 && combine.subMeshIndex < mesh.subMeshCount)
				foreach (int index in mesh.GetTriangles(combine.subMeshIndex)) triangles.Add(start + index);
		}
		Mesh combined = new Mesh();
		combined.name = "Combined Mesh";
		combined.vertices = vertices.ToArray();
		combined.normals = normals.ToArray();
		combined.uv = uv.ToArray();
		combined.uv2 = uv2.ToArray();
		combined.triangles = triangles.ToArray();
		return combined;
	}
}
