/*
 * Builds a lookup from the reward square table: for each tree id, a map from square id to the
 * table row index, plus the largest square id seen. Initialize must run after the database is
 * ready; until it succeeds, both getters return 0.
 */
using System.Collections.Generic;
using brivovio;

public static class RewardTreeDBUtility
{
	private class RewardTree
	{
		public uint square_id_max;

		public Dictionary<uint, uint> key_square_id_value_index_dict = new Dictionary<uint, uint>();
	}

	private static Dictionary<uint, RewardTreeDBUtility.RewardTree> _tree_convet_dict = new Dictionary<uint, RewardTreeDBUtility.RewardTree>();

	private static bool _is_inited = false;

	public static bool IsInited
	{
		get
		{
			return RewardTreeDBUtility._is_inited;
		}
	}

	public static void Initialize()
	{
		// Returning here leaves IsInited false, so the call can be repeated later.
		if (!TBsingleton<TBDBManager>.Instance.Initialized())
		{
			return;
		}
		RewardTreeDBUtility._tree_convet_dict = new Dictionary<uint, RewardTreeDBUtility.RewardTree>();
		for (int i = 0; i < TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.GetSize(); i++)
		{
			uint treeId = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_treeId(i);
			RewardTreeDBUtility.RewardTree rewardTree = null;
			if (!RewardTreeDBUtility._tree_convet_dict.TryGetValue(treeId, out rewardTree))
			{
				rewardTree = new RewardTreeDBUtility.RewardTree();
				RewardTreeDBUtility._tree_convet_dict.Add(treeId, rewardTree);
			}
			uint squareId = TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_squareId(i);
			// If a square id appears twice in one tree, only the first row is kept, and later rows
			// don't affect square_id_max.
			if (!rewardTree.key_square_id_value_index_dict.ContainsKey(squareId))
			{
				if (squareId > rewardTree.square_id_max)
				{
					rewardTree.square_id_max = squareId;
				}
				rewardTree.key_square_id_value_index_dict.Add(squareId, (uint)i);
			}
		}
		RewardTreeDBUtility._is_inited = true;
	}

	public static uint GetSquareLabel(uint tree_id, uint square_id)
	{
		if (!RewardTreeDBUtility._is_inited)
		{
			return 0u;
		}
		RewardTreeDBUtility.RewardTree rewardTree = null;
		if (RewardTreeDBUtility._tree_convet_dict.TryGetValue(tree_id, out rewardTree) && rewardTree.key_square_id_value_index_dict.ContainsKey(square_id))
		{
			return rewardTree.key_square_id_value_index_dict[square_id];
		}
		// A missing tree or square also gives 0, the same value as a real row 0.
		return 0u;
	}

	public static uint GetIdMax(uint tree_id)
	{
		if (!RewardTreeDBUtility._is_inited)
		{
			return 0u;
		}
		RewardTreeDBUtility.RewardTree rewardTree = null;
		if (RewardTreeDBUtility._tree_convet_dict.TryGetValue(tree_id, out rewardTree))
		{
			// This is the highest square id registered for the tree; an unknown tree gives 0.
			return rewardTree.square_id_max;
		}
		return 0u;
	}
}
