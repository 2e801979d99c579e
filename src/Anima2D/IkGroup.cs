/*
 * Each LateUpdate runs UpdateIK on every listed Ik2D in list order, skipping null or destroyed
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Anima2D
{
	public class IkGroup : MonoBehaviour
	{
		[SerializeField, HideInInspector]
		List<Ik2D> m_IkComponents = new List<Ik2D>(); 
			
		public void UpdateGroup()
		{
			for(int i =0;i<m_IkComponents.Count;i++)
			{
				Ik2D ikComponent = m_IkComponents[i];
				
				if(ikComponent)
				{
					// Disabling stops Unity's per-frame callbacks on the solver, leaving this
					// group to drive it.
					ikComponent.enabled = false;
					
					ikComponent.UpdateIK();
				}
			}
		}
		
		void LateUpdate()
		{
			UpdateGroup();
		}
	}
}
