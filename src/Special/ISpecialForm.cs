/*
 * Describes a disposable form that changes a work piece's mesh inside a host form's viewport. Its
 * host, viewport, original mesh and piece are set as properties before it runs SpecialInit,
 * SpecialStart and then SpecialStop. It can be shown over an owner window, and its mouse and key
 * handlers match WinForms event signatures.
 */
using QuaviRio.Utility;
using devDept.Eyeshot.Entities;
using System;
using System.Windows.Forms;

namespace QuaviRio.Special
{
    public interface ISpecialForm : IDisposable
    {
        MainForm HostForm { get; set; }

        MyViewportLayout Viewport { get; set; }

        Mesh OriginalMesh { get; set; }

        WorkPiece Piece { get; set; }

        bool Visible { get; set; }

        void SpecialInit();

        void SpecialStart();

        /// <param name="apply">If true, apply changes. If false, restore original mesh.</param>
        void SpecialStop(bool apply);

        void Show(IWin32Window owner);

        void Hide();

        // for handling the viewport user input
        void vp_MouseDown(object sender, MouseEventArgs e);
        void vp_MouseUp(object sender, MouseEventArgs e);
        void vp_MouseMove(object sender, MouseEventArgs e);
        void vp_MouseWheel(object sender, MouseEventArgs e);
        void vp_KeyDown(object sender, KeyEventArgs e);
    }
}
