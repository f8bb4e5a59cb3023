/*
 * Declares the contract for an FFmpeg-backed encoder: loading, offsetting and mixing audio clips,
 * initializing an output with video size, frame rate, quality, audio format and optional m3u8
 * segmenting, then pushing audio and video frames and controlling the run with Start, Stop,
 * Restart and Close. Only signatures are given here, so call order and the meaning of return codes
 * belong to the implementation.
 */
using Core.Contracts.JsonContracts;
using Core.GFFmpegLib;
using Core.UMS;
using Core.UMS.Model.ShareModels;
using NamePipe.Core.IPC;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Runtime;
using Utilities;
using Utilities.FFmpeg;
using Utilities.FileOperation;

namespace Service.RTUploader
{
    public interface IRTMPEncodingByFFMPEGService
    {
        void AddAudioClips(List<clip_s> clipList, Action<float> value, Action<long> completed);
        void ReadSystemAudioFile(string audioFilePath, double headoffset, double tailoffset);
        void ReadAudioFile(string audioFilePath, double headoffset, double tailoffset, int idx);
        void MixAllAudioFile();
        int ClipReady(int idx);
        double Close();
        IntPtr InitFFMpeg(string dirPath, string fileName, int width, int height, int frameRate,
            VideoQuality quality, int sampleRate, int channelCount, int insertFrame, bool enable_m3u8, int segment_time, EncoderInfo info, Action<TSIOContext> produceAction, Action<long> updateTsAction);
        int PushAudio(byte[] frame, ulong timestamp);
        int PushVideo(IntPtr data, int stride, ulong pts, int width, int height, bool isAsync);
        /// <summary>
        /// Takes three separate planes, each with its own pitch, whereas PushVideo takes one packed
        /// buffer with a single stride.
        /// </summary>
        int PushVideoYuv(IntPtr yplan, IntPtr uplan, IntPtr vplan, int ypitch, int upitch, int vpitch, int height, ulong timestamp, bool isAsync);
        void Restart();
        bool Start();
        void Stop();
        void CreateMuteFile(double durationMs);
        void CreateAttachProperties(double enhancerVolumn, int idx);
        bool SaveModifiedAudioReencoding();
        void SetBGM(string bgmFilePath, BgmTrackConfig bgmTrack);
    }
}
