-- Off disables the setpoint; cooling allows at most 50.
function Setpoint_FollowsMode()
    local mode = DM_GetCurrentValue("Control.Mode")
    SetEnabled(mode ~= 0)
    if mode == 2 then SetLimits(0, 50) else SetLimits(0, 100) end
end
