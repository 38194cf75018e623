// Stand-in for Unity's 3D physics: Rigidbody and Physics.Simulate (no engine here)
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }
	public enum SimulationMode { FixedUpdate = 0, Script = 2 }

	public class Rigidbody : Component
	{
		internal Vector3 _force, _torque;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] float m_Mass = 1f;

		public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
		public float mass { get => m_Mass; set => m_Mass = value; }

		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: _force += force / mass; break;
				case ForceMode.Acceleration: _force += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddRelativeTorque(Vector3 relativeTorque, ForceMode mode = ForceMode.Force)
		{
			Vector3 torque = transform.rotation * relativeTorque;
			switch (mode)
			{
				// Torque is divided by mass here, while Unity uses the body's inertia tensor.
				case ForceMode.Force: _torque += torque / mass; break;
				case ForceMode.Acceleration: _torque += torque; break;
				case ForceMode.Impulse: angularVelocity += torque / mass; break;
				default: angularVelocity += torque; break;
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static SimulationMode simulationMode { get; set; } = SimulationMode.FixedUpdate;
		public static bool autoSimulation { get => simulationMode != SimulationMode.Script; set => simulationMode = value ? SimulationMode.FixedUpdate : SimulationMode.Script; }

		/// <summary>
		/// Moves bodies only, with no collisions, drag or angular drag, while Unity's Simulate also
		/// resolves contacts and applies the default angular drag.
		/// </summary>
		public static void Simulate(float step)
		{
			foreach (Rigidbody rb in Host.LiveObjects.Where(g => g.activeInHierarchy).ToArray().SelectMany(g => g._components.OfType<Rigidbody>()).ToArray())
			{
				if (rb._destroyed || rb.isKinematic) continue;
				rb.velocity += ((rb.useGravity ? gravity : Vector3.zero) + rb._force) * step;
				rb.angularVelocity += rb._torque * step;
				rb._force = rb._torque = Vector3.zero;
				rb.transform.position += rb.velocity * step;
				Vector3 w = rb.angularVelocity;
				if (w.sqrMagnitude > 0f) rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * step * Mathf.Rad2Deg, w.normalized) * rb.transform.rotation;
			}
		}
	}
}
