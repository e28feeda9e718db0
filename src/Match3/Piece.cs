/*
 * Board cell record holding an item type, unique id, flat board index and bonus flag; clone
 * returns a separate Piece with the same four values.
 */
namespace Match3
{
    public class Piece
    {
        public int item;
        public int id;
        public int playFieldIndex;

        public bool isBonusItem;

        public Piece(int a_id, int a_item, int a_playFieldIndex, bool a_isBonusItem)
        {
            isBonusItem = a_isBonusItem;
            id = a_id;
            item = a_item;
            playFieldIndex = a_playFieldIndex;
        }

        public Piece clone()
        {
            return new Piece(id, item, playFieldIndex, isBonusItem);
        }
    }
}
