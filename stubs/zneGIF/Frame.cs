// Stand-in for the zneGIF plug-in's GIF frame, as its animator hands it to OnGIF_SetFrame:
// the frame's index in the animation.
namespace zneGIF
{
    public class Frame
    {
        public int _index;
    }
}
