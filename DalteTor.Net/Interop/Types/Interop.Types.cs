using System;

namespace DalteTor.Net.Interop.Types
{
    #region General Types

    public enum tagDALTETOR_MD_GESTURE_e : int
    {
        DALTETOR_MD_GESTURE_NONE = 0x0, /* < No gesture */
        //! If this is explicitly enabled event would be generated but, as it is huge and contains no useful non-experimental information
        //! it is recommended to keep it disabled. PointCloud field in DalteTorSample would still be correctly filled.
        DALTETOR_MD_GESTURE_PREVIEW_IMAGE = 0x1,

        DALTETOR_MD_GESTURE_TRACKING_LOST = 0xA, /* < Skeletal tracking has lost */
        DALTETOR_MD_GESTURE_TRACKING_ACTIVATION_INITIALIZED = 0xB, /* < Activation posture was detected and activation is in progress */
        DALTETOR_MD_GESTURE_TRACKING_ACTIVATION_TERMINATED = 0xC, /* < Activation posture was violated and activation has been terminated */

        DALTETOR_MD_GESTURE_TRACKING_OPEN = 0x64, /* < See CgDalteTorSkeleton::isOpenPalmTrackingActive() */
        DALTETOR_MD_GESTURE_TRACKING_CLOSED = 0x65, /* < See CgDalteTorSkeleton::isClosedPalmTrackingActive() */
        DALTETOR_MD_GESTURE_TRACKING_ACTIVATION_COMPLETE = 0x66, /* < See CgDalteTorSkeleton::isPostureTrackingActive() */

        DALTETOR_MD_GESTURE_MOVEMENT_PALM_OPEN_CLOSE = 0x67, /* < See CgDalteTorSkeleton::onOpenCloseGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_PALM_OPEN_CLOSE_OPEN = 0x68, /* < See CgDalteTorSkeleton::onOpenCloseAndOpenGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_PALM_CLOSE_OPEN = 0x69, /* < See CgDalteTorSkeleton::onCloseOpenGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_SWIPE_LEFT = 0x6A, /* < See CgDalteTorSkeleton::onSwipeLeftGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_SWIPE_RIGHT = 0x6B, /* < See CgDalteTorSkeleton::onSwipeRightGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_SWIPE_UP = 0x6C, /* < See CgDalteTorSkeleton::onSwipeUpGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_SWIPE_DOWN = 0x6D, /* < See CgDalteTorSkeleton::onSwipeDownGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_PALM_OPEN_FORWARD = 0x6E, /* < See CgDalteTorSkeleton::onPushGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_PALM_OPEN_BACKWARD = 0x6F, /* < See CgDalteTorSkeleton::onPullGesture() */

        DALTETOR_MD_GESTURE_MOVEMENT_WAVE = 0x72, /* < See CgDalteTorSkeleton::onWaveGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_CIRCLE_CLOCKWISE = 0x73, /* < See CgDalteTorSkeleton::onCircleClockwiseGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_CIRCLE_COUNTERCLOCKWISE = 0x74, /* < See CgDalteTorSkeleton::onCircleCounterClockwiseGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_FIST_UP = 0x75, /* < See CgDalteTorSkeleton::onFistUpGesture() */
        DALTETOR_MD_GESTURE_MOVEMENT_CARELESS_SWIPE_LEFT = 0x76, /* < See CgDalteTorSkeleton::onSwipeLeftGestureCareless() */
        DALTETOR_MD_GESTURE_MOVEMENT_CARELESS_SWIPE_RIGHT = 0x77, /* < See CgDalteTorSkeleton::onSwipeRightGestureCareless() */

        // Names the SDK's streams use for the skeleton elements below.
        DALTETOR_MD_GESTURE_SKELETON = DALTETOR_MD_SKELETON_JOINTS,
        DALTETOR_MD_GESTURE_HEAD_ROTATION = DALTETOR_MD_SKELETON_HEAD,
        DALTETOR_MD_GESTURE_META_DATA_RAW = DALTETOR_MD_SKELETON_STATE,
        DALTETOR_MD_enSPECIAL_SKELETON = DALTETOR_MD_SKELETON_JOINTS,
        DALTETOR_MD_enSPECIAL_PROC_STATUS = DALTETOR_MD_SKELETON_STATE,

        DALTETOR_MD_SKELETON_JOINTS = 0x1F4, /* < See CgDalteTorSkeleton::getJoints() */
        DALTETOR_MD_SKELETON_HEAD = 0x1F6, /* < See CgDalteTorSkeleton::getHeadPosture() */
        DALTETOR_MD_SKELETON_STATE = 0x1F7 /* < See CgDalteTorSkeleton::getSkeletonState() */
    }

    #endregion

    #region Warnings

    enum DALTETOR_WARNING_e
    {
        /* ------------ Camera view warnings ------------ */
        CLOSE_TO_EDGE_UP = 0, /* < Person is close to the up edge CLOSE_TO_EDGE_UP_TRESHOLD_TRUE, CLOSE_TO_EDGE_UP_TRESHOLD_FALSE */
        CLOSE_TO_EDGE_DOWN = 1, /* < Person is close to the down edge CLOSE_TO_EDGE_DOWN_TRESHOLD_TRUE, CLOSE_TO_EDGE_DOWN_TRESHOLD_FALSE */
        CLOSE_TO_EDGE_LEFT = 2, /* < Person is close to the left edge CLOSE_TO_EDGE_LEFT_TRESHOLD_TRUE, CLOSE_TO_EDGE_LEFT_TRESHOLD_FALSE */
        CLOSE_TO_EDGE_RIGHT = 3, /* < Person is close to the right edge CLOSE_TO_EDGE_RIGHT_TRESHOLD_TRUE, CLOSE_TO_EDGE_RIGHT_TRESHOLD_FALSE */
        DALTETOR_WARNING_JOINTS_TOO_LEFT = CLOSE_TO_EDGE_LEFT,
        DALTETOR_WARNING_JOINTS_TOO_RIGHT = CLOSE_TO_EDGE_RIGHT,

        LIGHT_LOW = 10, /* < There is light but it is low, posisble errors in tracking CLOSE_TO_EDGE_RIGHT_TRESHOLD_TRUE, CLOSE_TO_EDGE_RIGHT_TRESHOLD_FALSE */
        LIGHT_SATURATION = 11, /* < Sensor's light saturation but it is low, posisble errors in tracking LIGHT_SATURATION_TRESHOLD LIGHT_SATURATION_TRESHOLD*/
        STRONG_BACKLIGHTING = 12, /* < There is strong backlighting behind person, posisble errors in tracking STRONG_BACKLIGHTING_TRESHOLD STRONG_BACKLIGHTING_TRESHOLD */

        /* ------------ Person position ------------ */

        TOO_CLOSE_TO_CAMERA = 20, /* < Person is too close to the camera. CLOSE_TO_EDGE_RIGHT_TRESHOLD_TRUE, CLOSE_TO_EDGE_RIGHT_TRESHOLD_FALSE */
        TOO_FAR_FROM_CAMERA = 21, /* < Person is too far to the camera. TOO_FAR_FROM_CAMERA_TRESHOLD */
        DALTETOR_WARNING_JOINTS_TOO_NEAR = TOO_CLOSE_TO_CAMERA,
        DALTETOR_WARNING_JOINTS_TOO_FAR = TOO_FAR_FROM_CAMERA,

        TOO_CLOSE_TO_CAMERA_HOR_FOV = 22, /* < Person is too close to horisontal field of view. TOO_CLOSE_TO_CAMERA_HOR_FOV_TRESHOLD_D */
        LEFT_ARM_OUT_OF_CAMERA_HOR_FOV = 23, /* < Left arm is out of horisontal field of view. ARM_OUT_OF_CAMERA_HOR_FOV_TRESHOLD_D */
        RIGHT_ARM_OUT_OF_CAMERA_HOR_FOV = 24, /* < Right arm is out of horisontal field of view. ARM_OUT_OF_CAMERA_HOR_FOV_TRESHOLD_D */

        /* ------------ Device warnings ------------ */

        LOW_FRAME_RATE = 30, /* < Low frame rate */
        ENVIRONMENT_CHANGED = 31, /* < Environment have changed. Reccomended to perform renavigationAfterEnvirChanged() */
        TOO_MANY_PEOPLE = 32, /* < Device can't track more than 2 persons in the scene */
        CPU_OVERLOADED = 33 /* < CPU is overloaded. Consider closing some background applications. */
    }

    #endregion
}
