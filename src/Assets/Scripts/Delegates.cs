/*
 * Callback signatures that components pass to each other, such as the one AnimatedObject uses to
 * forward a finished clip's name.
 */
using UnityEngine;

public delegate void OnCallback();
public delegate void OnCallbackIndex(int _index);
public delegate void OnCallbackSuccess(bool _success);
public delegate void OnIAPResult(bool _success, string _message);
public delegate void OnChapterSelected(int _chapter);
public delegate void OnInputLayerCallback(Vector3 _position);
public delegate void OnFuseTileCallback(PuzzleC3A2FuseboxTile _tile);
public delegate void OnAnimationCallback(string _animation);
