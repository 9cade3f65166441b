/*
 * Holds one reward as category, id and count. The constructor overwrites all three -1 defaults.
 */
namespace UI.LoginBonus{
	public class ItemData {
        public ItemData(int reward_cate, int reward_id, int reward_num) {
            this.reward_cate = reward_cate;
            this.reward_id = reward_id;
            this.reward_num = reward_num;
        }
        public int reward_cate = -1;
        public int reward_id = -1;
        public int reward_num = -1;
    }
}
