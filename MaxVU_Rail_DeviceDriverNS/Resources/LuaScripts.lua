-- Rules of the MaxVU Rail Standard driver. Every data item runs this script in its own Lua
-- state; SetEnabled, SetLimits, SetEnumValid and ChangeEnumString act on the item whose
-- DataDefinitions entry names the function.

-- Control.Setpoint, knocked on by Control.Mode: Off disables the setpoint, Cool allows at most 200.
function Setpoint_FollowsMode()
    local mode = DM_GetCurrentValue("Control.Mode")
    SetEnabled(mode ~= 0)
    if mode == 2 then
        SetLimits(-199, 200)
    else
        SetLimits(-199, 999)
    end
end

-- Control.Mode, knocked on by Options.Option2: cooling drives output 2, so Cool is offered
-- only when output 2 is fitted.
function Mode_FollowsOption2()
    local fitted = DM_GetCurrentValue("Options.Option2") ~= 0
    SetEnumValid(2, fitted)
    if fitted then
        ChangeEnumString(2, DM_GetLanguageString("Mode_Cool"))
    else
        ChangeEnumString(2, DM_GetLanguageString("Mode_Cool_NoOutput2"))
    end
end

-- Control.Setpoint download: the unit holds the setpoint in tenths of a degree.
function Setpoint_ToUnit(scale, directWrite)
    return math.floor(DM_GetCurrentValue("Control.Setpoint") * tonumber(scale) + 0.5)
end

-- Control.Setpoint upload: tenths read from the unit back to degrees.
function Setpoint_FromUnit(scale, raw)
    return math.floor(tonumber(raw) / tonumber(scale) + 0.5)
end
