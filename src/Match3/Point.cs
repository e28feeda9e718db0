/*
 * Mutable integer x, y grid position; ToString prints it as "( x, y )".
 */
namespace Match3
{
    public class Point
    {
        public int x;
        public int y;
    
        public Point(int a_x = 0, int a_y = 0)
        {
            x = a_x;
            y = a_y;
        }
    
        public override string ToString()
        {
            return "( " + x + ", " + y + " )";
        }
    }
}
