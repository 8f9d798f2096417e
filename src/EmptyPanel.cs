// A place on the 9x9 board that is no cell: no piece lies or falls there.
public class EmptyPanel : JPMEmptyPanel
{
}
