/*
 * Builds key frames from an entity's current mesh animation and transform, and appends them to
 * sequences. CreateKeyFrame makes an empty frame and passes it to CaptureKeyFrame, which fills it
 * from the animator's sequence, camera, color and play state and from the entity's transform.
 * AddToSequence places a frame into a sequence, or into each of its camera sequences when these
 * exist. SetVisibleCommand later swaps the visibility command of an existing frame.
 */
using App.Caching;
using App.Collections;
using App.Math;
using Events;
using ni.animation.mesh;
using ni.utils.str;
using App.Data;
using UnityEngine;
using Entity = App.Caching.Entity;

namespace EditorFactories
{
	/// <summary>
	/// Создаёт ключФрейм
	/// </summary>
	public class KeyFrameBuilder
    {
        public KeyFrameBuilder() { }

        /// <summary>
        /// Добавляет кадр в текущую последовательность плеера
        /// </summary>
        public static void AddToSequence(KeyFrame frame, Sequence sequence)
        {
            // A sequence with camera sequences never stores frames itself; the same frame object
            // goes to every non-null camera sequence, and a non-null but empty camera list stores
            // it nowhere.
            if (sequence.myCameras != null)
            {
                for (int i = 0; i < sequence.myCameras.Count(); i++)
                {
                    if (sequence.myCameras.Get(i) != null) AddToSequence(frame, sequence.myCameras.Get(i));
                }
            }
            else
            {
                // The frame list is created on first use with room for 8 entries.
                if (sequence.myKeyFrames == null) sequence.myKeyFrames = new UnorderedList<KeyFrame>(8);

                sequence.myKeyFrames.Add(frame);
            }
        }

        /// <summary>
        /// Создаёт кадр и добавляет новую часть
        /// </summary>
        /// <param name="frame">Номер кадра, куда добавится часть</param>
        public static KeyFrame CaptureKeyFrame(KeyFrame keyframe, Str name, Entity player, int frame = 0)
        {
            // Both the MeshAnimation and TransformController components are fetched without
            // checks, so the entity must carry both.
            MeshAnimation positioning = player.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            MeshAnimator tas = positioning.Animator;

            // The frame records the animator itself along with its current sequence name and
            // camera index, so it refers to the live animator.
            keyframe.myPartName = name;
            keyframe.myFrame = frame;
            keyframe.mySequence = tas.getCurrentSequenceName();
            keyframe.myCamera = tas.getCameraIndex();
            keyframe.myPart = tas;

            TransformController playerControl = player.GetComponentById<TransformController>(TransformController.TypeId);
            KeyParameter.TransformParameter transformPar = new KeyParameter.TransformParameter();
            transformPar.X = playerControl.PositionX;
            transformPar.Y = playerControl.PositionY;
            transformPar.Z = playerControl.PositionZ;
            transformPar.ScaleX = playerControl.GetScaleX();
            transformPar.ScaleY = playerControl.GetScaleY();
            transformPar.Angle = playerControl.GetZRotation();
            transformPar.XZAngle = playerControl.GetYRotation();
            keyframe.addTweenParameters(transformPar);

            var hsba = tas.RendererHolder.getHSBA();
            var rgbt = tas.RendererHolder.getRGBT();

            KeyParameter.ColorParameter colorPar = new KeyParameter.ColorParameter();
            colorPar.Hue = hsba.x;
            // Saturation and brightness are stored scaled by 100 (for example 0.5 becomes 50),
            // while hue, alpha and the tint values are kept as read.
            colorPar.Saturation = hsba.y * 100;
            colorPar.Brightness = hsba.z * 100;
            colorPar.Alpha = hsba.w;
            colorPar.RedTint = rgbt.x;
            colorPar.GreenTint = rgbt.y;
            colorPar.BlueTint = rgbt.z;
            colorPar.Tint = rgbt.w;
            keyframe.addTweenParameters(colorPar);

            // A fresh command list replaces any commands the frame already had, so a captured
            // frame holds exactly two: play or stop first, then visibility.
            keyframe.myCommands = new UnorderedList<KeyFrameCommand>(8);

            if (tas.isPlaying()) keyframe.myCommands.Add(new PlayCommand());
            else keyframe.myCommands.Add(new StopCommand());

            if (tas.Visible) keyframe.myCommands.Add(new VisibleCommand(true));
            else keyframe.myCommands.Add(new VisibleCommand(false));

            return keyframe;
        }

        /// <summary>
        /// Создаёт кадр и добавляет новую часть
        /// </summary>
        /// <param name="frame">Номер кадра, куда добавится часть</param>
        public static KeyFrame CreateKeyFrame(Str name, Entity player, int frame = 0)
        {
            KeyFrame keyFrame = new KeyFrame();

            return CaptureKeyFrame(keyFrame, name, player, frame);
        }

        #region visible

        /// <summary>
        /// Устанавливает видимость для существующего кадра
        /// </summary>
        /// <param name="keyFrame">Кадр</param>
        /// <param name="visible">Видимость объекта</param>
        public static void SetVisibleCommand(KeyFrame keyFrame, bool visible)
        {
            // Removes only the first command whose exact type is VisibleCommand, then appends the
            // new one, so the visibility command ends up last; a frame without one simply gains
            // it. myCommands must already exist, as CaptureKeyFrame leaves it.
            for (int i = 0; i < keyFrame.myCommands.Count(); i++)
            {
                if (keyFrame.myCommands.Get(i).GetType() == typeof(VisibleCommand))
                {
                    keyFrame.myCommands.RemoveAt(i);
                    break;
                }
            }

            if (visible) keyFrame.myCommands.Add(new VisibleCommand(true));
            else keyFrame.myCommands.Add(new VisibleCommand(false));
        }

        #endregion
    }
}
