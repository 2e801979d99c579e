/*
 * Works on a staggered bubble grid held in BlockData, where even rows have columns 0–10 and odd
 * rows 0–9. A recursive flood fill gathers every non-zero cell linked to a start cell as
 * GhostManager entries. Two entry points add one to Constants.CURRENT_SCREEN when their objective
 * count is positive. The ghost setup then waits until the Board has no children, and the
 * physics-move setup runs after 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public partial class LevelInfo : MonoBehaviour {
	public void ShuffleGenericList<T>(List<T> list)  
    {  
		System.Random _random = new System.Random(UnityEngine.Random.Range(0,100));
        int n = list.Count;  
        while (n >= 1) 
        {  
            n--;  
            // k runs from n to the last index, so slot n may keep its own value.
            int k = _random.Next(n, list.Count);
			T value = list[k];  
            list[k] = list[n];  
            list[n] = value;  
        }  
    }

	/// <summary>
	/// Subtracts usedIDs.Count until the value is smaller than it; with 4 used IDs, 9 becomes 5,
	/// then 1.
	/// </summary>
	private int getIndexForRandom(int bubbleType){
		if(bubbleType<usedIDs.Count){
			return bubbleType;
		}
		bubbleType = bubbleType - usedIDs.Count;
		return getIndexForRandom(bubbleType);
	}

	private void getGhostAdjecent(int i, int j,ref List<GhostManager> allConnectedBubbles){
		List<GhostManager> adjecentGhosts=new List<GhostManager>();
		// Even rows reach their upper and lower neighbours at columns j and j-1, odd rows at j and
		// j+1.
		if(i%2==0){
			GetBlock(i-1, j , ref adjecentGhosts);
			GetBlock(i-1, j-1 , ref adjecentGhosts);

			GetBlock(i+1, j , ref adjecentGhosts);
			GetBlock(i+1, j-1 , ref adjecentGhosts);

			GetBlock(i, j+1, ref adjecentGhosts);
			GetBlock(i, j-1, ref adjecentGhosts);

		}else{
			GetBlock(i-1, j, ref adjecentGhosts);
			GetBlock(i-1, j+1, ref adjecentGhosts);

			GetBlock(i+1, j, ref adjecentGhosts);
			GetBlock(i+1, j+1, ref adjecentGhosts);

			GetBlock(i, j+1, ref adjecentGhosts);
			GetBlock(i, j-1, ref adjecentGhosts);
		}
		foreach (GhostManager test in adjecentGhosts)
		{
			bool inList=false;
			foreach (GhostManager test1 in allConnectedBubbles)
			{
				if(test1._RowID==test._RowID && test1._ColumnID==test._ColumnID && test1._BubbleType==test._BubbleType){
					inList=true;
				}
			}
			// Only unseen cells are added and expanded, which keeps the recursion from cycling.
			if(!inList){
				allConnectedBubbles.Add(test);
				getGhostAdjecent(test._RowID, test._ColumnID, ref allConnectedBubbles);
			}
		}
	}
	private void GetBlock(int rowID, int colID, ref List<GhostManager> adjacentBlocks){
		if(rowID >=0 && rowID <= BlockData.Count-1){
			if((rowID%2==0 && colID>=0 && colID<=10) || (rowID%2==1 && colID>=0 && colID<=9)){
				if(BlockData[rowID][colID] != 0){
					adjacentBlocks.Add(new GhostManager(rowID, colID, BlockData[rowID][colID]));
				}
			}
		}
	}
	public void SetupBoardForGhostCall(){
		if(GamePlay.instance.objectivesCountList[4]>0){
			Constants.CURRENT_SCREEN+=1;
			StartCoroutine("SetupBoardForGhostWait");
		}
	}
	IEnumerator SetupBoardForGhostWait(){
		yield return new WaitUntil(() => GamePlay.instance.Board.transform.childCount == 0);
		Invoke("SetupBoardForGhost", 0f);
	}
	public void SetupBoardForPhysicsMoveCall(){
		if(GamePlay.instance.objectivesCountList[5]>0){
			Constants.CURRENT_SCREEN+=1;
			Invoke("SetupBoardForPhysicsMove", 1.5f);		
		}
	}
}
