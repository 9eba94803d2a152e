/*
 * Tree node contract giving its parent, its children, an image and label text.
 */
using System.Collections.Generic;

namespace Sumo.GUI.Basic.Buttons
{
    using Sumo.Support.DataManipulation;

    interface ITreePosition
    {
        List<ITreePosition> GetChildren();
        ITreePosition GetParent();
        IImageWrapper GetImage();
        string GetText();
    }
}
