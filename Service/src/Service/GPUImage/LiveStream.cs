/*
 * Holds a snapshot of Direct2D drawing commands whose frame planes, subtitle text and other native
 * buffers are duplicated into unmanaged memory the snapshot owns, so the caller's buffers may
 * change after construction. Lifetime is tracked by an interlocked reference count: AddRef and
 * Free adjust it, and the owned memory is released when the count falls to zero. Shallow clones
 * share the root's native pointers and hold one reference on it, so releasing a clone only drops
 * that reference while the root frees the buffers. A delegate type takes a command array by
 * reference together with two indices.
 */
using Core.GFFmpegLib;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Utilities.Win32;

namespace Service.GPUImage
{
    public class RenderTask {
        public D2DCommand[] Commands;
        /// <summary>
        /// Stored as 1 or 0 rather than a bool; set from the constructor flag and carried over by
        /// CloneShallow.
        /// </summary>
        public int MustRender;
        /// <summary>
        /// Set only on clones; a non-null parent means this instance's pointers belong to the
        /// parent and must not be freed here.
        /// </summary>
        private RenderTask _parentTask;
        /// <summary>
        /// Starts at zero, so buffers are released only when a Free brings the count back to
        /// exactly zero after a matching AddRef or clone.
        /// </summary>
        internal int _refCount = 0;
        /// <summary>
        /// Keeps DisposeInternal from running a second time if the count reaches zero again.
        /// </summary>
        private bool _disposing = false;
        public RenderTask(D2DCommand[] commands, bool mustRender) {
            // After this copy the task owns every buffer it later frees, independent of the
            // caller's array.
            Commands = DeepCopy(commands);
            MustRender = mustRender ? 1 : 0;
        }
        private RenderTask() { }
        /// <summary>
        /// Copies the struct array but not the native buffers, so the clone's commands point at the
        /// same memory as this task.
        /// </summary>
        public RenderTask CloneShallow() {
            var clone = new RenderTask();
            if (Commands != null) {
                clone.Commands = new D2DCommand[Commands.Length];
                Array.Copy(Commands, clone.Commands, Commands.Length);
            }
            clone.MustRender = MustRender;
            clone._parentTask = this;
            // The parent keeps one reference per live clone; the clone starts at 1, so a single
            // Free on it releases that reference.
            this.AddRef();
            clone._refCount = 1;
            return clone;
        }
        public void AddRef() {
            Interlocked.Increment(ref _refCount);
        }
        public void Free() {
            if (Interlocked.Decrement(ref _refCount) == 0) {
                if (_disposing)
                    return;
                _disposing = true;
                DisposeInternal();
            }
        }
        /// <summary>
        /// A clone hands the release on to its parent; a root task frees each buffer that DeepCopy
        /// allocated.
        /// </summary>
        private void DisposeInternal() {
            if (Commands == null)
                return;
            if (_parentTask != null) {
                // The clone's pointers are shared, so only the parent reference is dropped; the
                // parent frees the memory when its own count reaches zero.
                _parentTask.Free();
                _parentTask = null;
                Commands = null;
                return;
            }
            for (int i = 0; i < Commands.Length; i++) {
                ref D2DCommand cmd = ref Commands[i];
                if (cmd.type == D2DCommandType.Webcam) {
                    // Disabled webcam and screen commands keep the caller's frame pointers
                    // uncopied, so their planes are skipped here.
                    if (!cmd.disable) {
                        FreeFrame(ref cmd.webcam.image.yuvData);
                    }
                } else if (cmd.type == D2DCommandType.Screen) {
                    if (!cmd.disable) {
                        FreeFrame(ref cmd.screen.image.yuvData);
                    }
                    // Inset colors, effects and annotations are freed even for disabled screens,
                    // since DeepCopy duplicates them regardless of the disable flag.
                    if (cmd.screen.inset.colors != IntPtr.Zero) {
                        Marshal.FreeHGlobal(cmd.screen.inset.colors);
                    }
                    if (cmd.screen.commentEffects != IntPtr.Zero) {
                        Marshal.FreeHGlobal(cmd.screen.commentEffects);
                    }
                    if (cmd.screen.Annotations != IntPtr.Zero) {
                        Marshal.FreeHGlobal(cmd.screen.Annotations);
                    }
                } else if (cmd.type == D2DCommandType.Subtitle) {
                    if (cmd.subtitle.text != IntPtr.Zero) {
                        Marshal.FreeHGlobal(cmd.subtitle.text);
                    }
                    if (cmd.subtitle.WordsInfo.Ranges != IntPtr.Zero) {
                        Marshal.FreeHGlobal(cmd.subtitle.WordsInfo.Ranges);
                    }
                }
            }

            Commands = null;
        }

        /// <summary>
        /// Pointers that are not duplicated are set to IntPtr.Zero, so the copy never shares inset,
        /// effect, annotation or subtitle buffers with the source.
        /// </summary>
        private unsafe D2DCommand[] DeepCopy(D2DCommand[] src) {
            if (src == null)
                return null;

            var dst = new D2DCommand[src.Length];

            for (int i = 0; i < src.Length; i++) {
                dst[i] = src[i]; // value type copy

                // -------- YUV 深拷贝 --------
                if (dst[i].type == D2DCommandType.Screen) {
                    if (!dst[i].disable && dst[i].screen.image.yuvData.height > 0) {
                        dst[i].screen.image.yuvData = DeepCopy(src[i].screen.image.yuvData);
                    }
                    if (dst[i].screen.inset.colors != IntPtr.Zero && dst[i].screen.inset.colorArgs > 0) {
                        // colorArgs counts 4-byte entries: 3 entries give 12 bytes.
                        int size = (int)dst[i].screen.inset.colorArgs * 4;
                        IntPtr mem = Marshal.AllocHGlobal(size);
                        NativeSharedMethods.CopyMemory(mem, dst[i].screen.inset.colors, (uint)size);
                        dst[i].screen.inset.colors = mem;
                    } else {
                        dst[i].screen.inset.colors = IntPtr.Zero;
                    }
                    if (dst[i].screen.commentEffects != IntPtr.Zero && dst[i].screen.effect_count > 0) {
                        // Size is entry count times the marshalled struct size, and the bytes are
                        // read from the source command's pointer.
                        int size = dst[i].screen.effect_count * Marshal.SizeOf<ScreenEffectCommand>();
                        IntPtr mem = Marshal.AllocHGlobal(size);
                        NativeSharedMethods.CopyMemory(mem, src[i].screen.commentEffects, (uint)size);
                        dst[i].screen.commentEffects = mem;
                    } else {
                        dst[i].screen.commentEffects = IntPtr.Zero;
                    }
                    if (dst[i].screen.Annotations != IntPtr.Zero && dst[i].screen.AnnotationCount > 0) {
                        int size = dst[i].screen.AnnotationCount * Marshal.SizeOf<AnnotationCommand>();
                        IntPtr mem = Marshal.AllocHGlobal(size);
                        NativeSharedMethods.CopyMemory(mem, src[i].screen.Annotations, (uint)size);
                        dst[i].screen.Annotations = mem;
                    } else {
                        dst[i].screen.Annotations = IntPtr.Zero;
                    }
                }
                if (dst[i].type == D2DCommandType.Webcam) {
                    if (!dst[i].disable && dst[i].webcam.image.yuvData.height > 0) {
                        dst[i].webcam.image.yuvData = DeepCopy(src[i].webcam.image.yuvData);
                    }
                }

                // -------- Subtitle 深拷贝 --------
                if (dst[i].type == D2DCommandType.Subtitle) {
                    // Text is a null-terminated UTF-16 string, so its length is found by scanning
                    // for the terminator.
                    if (!dst[i].disable && dst[i].subtitle.text != IntPtr.Zero) {
                        // 复制 text（以 \0 结尾）
                        char* srcPtr = (char*)src[i].subtitle.text.ToPointer();
                        int len = 0;
                        while (srcPtr[len] != '\0') len++;

                        // Includes the terminator: "Hi" gives len 2 and (2 + 1) * 2 = 6 bytes.
                        int bytes = (len + 1) * 2;

                        IntPtr mem = Marshal.AllocHGlobal(bytes);
                        System.Buffer.MemoryCopy(
                            src[i].subtitle.text.ToPointer(),
                            mem.ToPointer(),
                            bytes,
                            bytes
                        );

                        dst[i].subtitle.text = mem;
                    } else {
                        dst[i].subtitle.text = IntPtr.Zero;
                    }

                    // WordsInfo.Ranges
                    if (!dst[i].disable && dst[i].subtitle.WordsInfo.Ranges != IntPtr.Zero &&
                        dst[i].subtitle.WordsInfo.RangesCount > 0) {

                        int size = dst[i].subtitle.WordsInfo.RangesCount *
                                   Marshal.SizeOf<D2D1_Range>();

                        IntPtr mem = Marshal.AllocHGlobal(size);
                        NativeSharedMethods.CopyMemory(mem, src[i].subtitle.WordsInfo.Ranges, (uint)size);

                        dst[i].subtitle.WordsInfo.Ranges = mem;
                    } else {
                        dst[i].subtitle.WordsInfo.Ranges = IntPtr.Zero;
                    }
                }
            }

            return dst;
        }

        /// <summary>
        /// Allocates fresh Y, U and V planes, plus a mask plane when one is present, and copies the
        /// source bytes into them.
        /// </summary>
        public YUV420PFrame DeepCopy(in YUV420PFrame src) {
            var dst = new YUV420PFrame {
                width = src.width,
                height = src.height,
                pitchY = src.pitchY,
                pitchU = src.pitchU,
                pitchV = src.pitchV,
                pitchMask = src.pitchMask,
                maskType = src.maskType,
                yPlane = IntPtr.Zero,
                uPlane = IntPtr.Zero,
                vPlane = IntPtr.Zero,
            };

            // An empty frame returns with null planes and default color space and texture fields,
            // since those are assigned only below.
            if (dst.width == 0 || dst.height == 0)
                return dst;

            int ySize = (int)(dst.pitchY * dst.height);
            // Chroma planes have half the rows, rounded down: at height 1080 and pitchU 960 the U
            // plane takes 960 * 540 = 518,400 bytes.
            int uSize = (int)(dst.pitchU * (dst.height / 2));
            int vSize = (int)(dst.pitchV * (dst.height / 2));

            dst.yPlane = Marshal.AllocHGlobal(ySize);
            dst.uPlane = Marshal.AllocHGlobal(uSize);
            dst.vPlane = Marshal.AllocHGlobal(vSize);
            dst.colorSpace = src.colorSpace;
            dst.d3d11_texture = src.d3d11_texture;
            dst.texture_index = src.texture_index;

            NativeSharedMethods.CopyMemory(dst.yPlane, src.yPlane, (uint)ySize);
            NativeSharedMethods.CopyMemory(dst.uPlane, src.uPlane, (uint)uSize);
            NativeSharedMethods.CopyMemory(dst.vPlane, src.vPlane, (uint)vSize);

            // Without a mask, maskPlane stays zero from the initializer, so FreeFrame skips it.
            if (src.pitchMask > 0 && src.maskPlane != IntPtr.Zero) {
                int maskSize = (int)(src.pitchMask * src.height);
                dst.maskPlane = Marshal.AllocHGlobal(maskSize);
                NativeSharedMethods.CopyMemory(dst.maskPlane, src.maskPlane, (uint)maskSize);
            }

            return dst;
        }

        /// <summary>
        /// Zeroes each pointer after freeing, and through ref this clears the command's stored
        /// frame, so a repeated call frees nothing.
        /// </summary>
        private void FreeFrame(ref YUV420PFrame frame) {
            if (frame.yPlane != IntPtr.Zero) Marshal.FreeHGlobal(frame.yPlane);
            if (frame.uPlane != IntPtr.Zero) Marshal.FreeHGlobal(frame.uPlane);
            if (frame.vPlane != IntPtr.Zero) Marshal.FreeHGlobal(frame.vPlane);
            if (frame.maskPlane != IntPtr.Zero) Marshal.FreeHGlobal(frame.maskPlane);
            frame.yPlane = IntPtr.Zero;
            frame.uPlane = IntPtr.Zero;
            frame.vPlane = IntPtr.Zero;
            frame.maskPlane = IntPtr.Zero;
        }
    }
    /// <summary>
    /// Takes the array by ref, so a handler can replace the array itself as well as edit its
    /// elements.
    /// </summary>
    public delegate void D2DCommandModifier(ref D2DCommand[] commands, int screenIdx, int webcamIdx);
}
